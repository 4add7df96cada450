/*
 * Declares the COM-imported Outlook address entry interface, exposing only GetExchangeUser, which
 * returns the entry's Exchange user as a COM interface.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("0006304B-0000-0000-C000-000000000046")]
    public interface AddressEntry
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0xfaf1)] [return: MarshalAs(UnmanagedType.Interface)]
        ExchangeUser GetExchangeUser();
    }
}
