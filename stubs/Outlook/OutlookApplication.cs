// Stand-in for Outlook's Application object (_Application), with only the members the add-in
// calls: the version, the active explorer and inspector, and no LanguageSettings.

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

        /// <summary>
        /// Null, as in an Outlook that exposes no language settings: the add-in then takes 0 (no
        /// Office language). An object here would go to Marshal.ReleaseComObject, which throws for
        /// a managed object under Mono.
        /// </summary>
        public object LanguageSettings => null;

        public object ActiveExplorer()
        {
            return explorer;
        }

        public object ActiveInspector()
        {
            return inspector;
        }
    }
}
