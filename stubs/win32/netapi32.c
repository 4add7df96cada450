/* Stand-in for netapi32.dll: this machine is in no Windows domain, so no domain controller is
 * found. */
#include "win32stub.h"

DWORD DsGetDcNameW(const WCHAR *computerName, const WCHAR *domainName, void *domainGuid, const WCHAR *siteName, DWORD flags, void **domainControllerInfo)
{
    (void)computerName;
    (void)domainName;
    (void)domainGuid;
    (void)siteName;
    (void)flags;
    *domainControllerInfo = NULL;
    return ERROR_NO_SUCH_DOMAIN;
}
