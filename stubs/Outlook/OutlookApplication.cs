// Stand-in for Outlook's Application object (_Application), with only the members the add-in
// calls: the version, the active explorer and inspector, and the language settings.

using System.Runtime.CompilerServices;

namespace OutlookHost
{
    [InteropInterface("Microsoft.Office.Interop.Outlook._Application")]
    public class OutlookApplication
    {
        private readonly OutlookExplorer explorer;
        private readonly OutlookInspector inspector;

        /// <param name="inspector">The open item's window; null when no item is open.</param>
        protected OutlookApplication(OutlookExplorer explorer, OutlookInspector inspector)
        {
            this.explorer = explorer;
            this.inspector = inspector;
        }

        public string Version => "16.0.0.0";

        public object LanguageSettings { get; } = InteropBridge.New<OutlookLanguageSettings>();

        public object ActiveExplorer()
        {
            return explorer;
        }

        public object ActiveInspector()
        {
            return inspector;
        }
    }

    /// <summary>The languages of an English Office: every kind the add-in asks for is en-US.</summary>
    [InteropInterface("Microsoft.Office.Core.LanguageSettings")]
    public class OutlookLanguageSettings
    {
        private const int EnglishUnitedStates = 1033;

        protected OutlookLanguageSettings()
        {
        }

        /// <param name="Id">An MsoAppLanguageID.</param>
        [IndexerName("LanguageID")]
        public int this[int Id] => EnglishUnitedStates;
    }
}
