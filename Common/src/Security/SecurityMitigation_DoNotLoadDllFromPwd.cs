using Pinvoke.Kernel32Dll;

namespace Common.Security
{
    /// <summary>
    /// CWE-114: Process Control
    /// The program searches for and loads external modules, but it does not specify an absolute path,
    /// which allows this module to be spoofed.
    /// https://cwe.mitre.org/data/definitions/114.html
    /// </summary>
    public class SecurityMitigation_DoNotLoadDllFromPwd
    {
        public void Enable()
        {
            // An empty string drops the current directory from the DLL search order for the whole
            // process. Call this before loading DLLs.
            NativeMethods.SetDllDirectory( string.Empty );
        }
    }
}
