/* Stand-in for dbghelp.dll: there is no minidump facility here, so MiniDumpWriteDump fails as
 * Windows does for a call it doesn't support. */
#include "win32stub.h"

BOOL MiniDumpWriteDump(HANDLE process, DWORD processId, HANDLE file, int dumpType, void *exceptionParam, void *userStreamParam, void *callbackParam)
{
    (void)process;
    (void)processId;
    (void)file;
    (void)dumpType;
    (void)exceptionParam;
    (void)userStreamParam;
    (void)callbackParam;
    errno = ERROR_NOT_SUPPORTED;
    return FALSE;
}
