/* Stand-in for ntdll.dll: NtQueryInformationProcess's basic information (the pid and the parent's
 * pid), read from /proc. */
#include "win32stub.h"

#define STATUS_SUCCESS 0
#define STATUS_INVALID_INFO_CLASS ((int32_t)0xC0000003)
#define STATUS_INFO_LENGTH_MISMATCH ((int32_t)0xC0000004)
#define STATUS_INVALID_HANDLE ((int32_t)0xC0000008)
#define ProcessBasicInformation 0

typedef struct
{
    intptr_t ExitStatus;
    void *PebBaseAddress;
    uintptr_t AffinityMask;
    intptr_t BasePriority;
    uintptr_t UniqueProcessId;
    uintptr_t InheritedFromUniqueProcessId;
} PROCESS_BASIC_INFORMATION;

int32_t NtQueryInformationProcess(HANDLE process, int informationClass, void *information, uint32_t length, uint32_t *returnLength)
{
    if (informationClass != ProcessBasicInformation)
    {
        return STATUS_INVALID_INFO_CLASS;
    }
    if (length < sizeof(PROCESS_BASIC_INFORMATION))
    {
        return STATUS_INFO_LENGTH_MISMATCH;
    }
    pid_t pid = pid_from_process_handle(process);
    if (pid == 0)
    {
        return STATUS_INVALID_HANDLE;
    }

    int parentPid = parent_pid_of(pid);
    if (parentPid < 0)
    {
        return STATUS_INVALID_HANDLE;
    }

    PROCESS_BASIC_INFORMATION *basic = information;
    memset(basic, 0, sizeof *basic);
    basic->UniqueProcessId = (uintptr_t)pid;
    basic->InheritedFromUniqueProcessId = (uintptr_t)parentPid;
    if (returnLength != NULL)
    {
        *returnLength = sizeof *basic;
    }
    return STATUS_SUCCESS;
}
