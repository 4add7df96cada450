/*
 * Declares the COM-imported Outlook application interface with four members: the version string,
 * the active explorer and inspector, and the Office language settings.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.Office.Core;

    [ComImport, Guid("00063001-0000-0000-C000-000000000046"), TypeIdentifier]
    public interface _Application
    {
        [DispId(0x116)]
        string Version { [DispId(0x116)] [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [DispId(0x111), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)]
        Explorer ActiveExplorer();
        [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] [DispId(0x112)]
        Inspector ActiveInspector();
        /// <summary>
        /// Callers can index the returned object with an MsoAppLanguageID, for example
        /// msoLanguageIDUI, to get that setting's integer language identifier.
        /// </summary>
        [DispId(0x11b)]
        LanguageSettings LanguageSettings { [DispId(0x11b)] [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
