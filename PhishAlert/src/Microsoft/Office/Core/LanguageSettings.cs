/*
 * Declares the COM-imported Office language-settings interface, whose one indexed getter returns
 * an integer language identifier for a chosen MsoAppLanguageID category.
 */
namespace Microsoft.Office.Core
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("000C0353-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface LanguageSettings : _IMsoDispObj
    {
        [IndexerName("LanguageID")]
        [DispId(1)]
        int this[[In] MsoAppLanguageID Id] { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
    }
}
