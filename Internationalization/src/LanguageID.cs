/*
 * Language codes written as enum names. I18n compares against the name of en.
 */
namespace Internationalization
{
    public enum LanguageID
    {
        en,
        en_US,
        en_GB,
        de,
        pt,
        pt_BR
    }
}
