/* Stand-in for kernel32.dll (and the toolhelp API set that it serves): the calls of the Pinvoke
 * assembly, doing what Linux allows. Processes are read from /proc. */
#include "win32stub.h"

#include <dirent.h>
#include <limits.h>
#include <signal.h>
#include <stdlib.h>
#include <sys/sysinfo.h>

#define MAX_PATH 260
#define TH32CS_SNAPPROCESS 2

typedef struct
{
    DWORD dwSize;
    DWORD cntUsage;
    DWORD th32ProcessID;
    uintptr_t th32DefaultHeapID;
    DWORD th32ModuleID;
    DWORD cntThreads;
    DWORD th32ParentProcessID;
    int32_t pcPriClassBase;
    DWORD dwFlags;
    WCHAR szExeFile[MAX_PATH];
} PROCESSENTRY32W;

typedef struct snapshot
{
    struct snapshot *next;
    size_t count;
    size_t position;
    pid_t *pids;
} snapshot;

static snapshot *snapshots;

BOOL SetDllDirectoryW(const WCHAR *path)
{
    /* Linux never loads a library from the working directory unasked. */
    (void)path;
    return TRUE;
}

HANDLE GetConsoleWindow(void)
{
    /* A terminal has no window to hide. */
    return NULL;
}

BOOL GetPhysicallyInstalledSystemMemory(unsigned long long *totalMemoryInKilobytes)
{
    struct sysinfo info;
    if (sysinfo(&info) != 0)
    {
        errno = ERROR_NOT_SUPPORTED;
        return FALSE;
    }
    *totalMemoryInKilobytes = (unsigned long long)info.totalram * info.mem_unit / 1024;
    return TRUE;
}

HANDLE OpenProcess(DWORD desiredAccess, BOOL inheritHandle, DWORD processId)
{
    (void)desiredAccess;
    (void)inheritHandle;
    if (processId == 0 || (kill((pid_t)processId, 0) != 0 && errno != EPERM))
    {
        errno = ERROR_INVALID_PARAMETER;
        return NULL;
    }
    return process_handle_from_pid((pid_t)processId);
}

BOOL TerminateProcess(HANDLE process, unsigned int exitCode)
{
    pid_t pid = pid_from_process_handle(process);
    if (pid == 0)
    {
        errno = ERROR_INVALID_HANDLE;
        return FALSE;
    }
    if (pid == getpid())
    {
        _exit((int)exitCode);
    }
    /* Linux can't give another process an exit status; it ends killed. */
    return kill(pid, SIGKILL) == 0;
}

BOOL CloseHandle(HANDLE handle)
{
    for (snapshot **link = &snapshots; *link != NULL; link = &(*link)->next)
    {
        if (*link == handle)
        {
            snapshot *closed = *link;
            *link = closed->next;
            free(closed->pids);
            free(closed);
            return TRUE;
        }
    }
    if (pid_from_process_handle(handle) != 0)
    {
        return TRUE;
    }
    errno = ERROR_INVALID_HANDLE;
    return FALSE;
}

/* The program file of a process. Under Mono that is the managed .exe it runs (the first argument
 * that is not an option), not the runtime. */
static int get_image_path(pid_t pid, char *path, size_t size)
{
    char link[64];
    snprintf(link, sizeof link, "/proc/%d/exe", (int)pid);
    ssize_t length = readlink(link, path, size - 1);
    if (length < 0)
    {
        return 0;
    }
    path[length] = 0;

    const char *name = strrchr(path, '/') ? strrchr(path, '/') + 1 : path;
    if (strncmp(name, "mono", 4) != 0)
    {
        return 1;
    }

    char arguments[4096];
    snprintf(link, sizeof link, "/proc/%d/cmdline", (int)pid);
    FILE *file = fopen(link, "rb");
    if (file == NULL)
    {
        return 1;
    }
    size_t count = fread(arguments, 1, sizeof arguments - 1, file);
    fclose(file);
    arguments[count] = 0;

    for (size_t i = strlen(arguments) + 1; i < count; i += strlen(arguments + i) + 1)
    {
        if (arguments[i] == '-')
        {
            continue;
        }
        if (arguments[i] == '/')
        {
            snprintf(path, size, "%s", arguments + i);
        }
        else
        {
            char directory[PATH_MAX];
            snprintf(link, sizeof link, "/proc/%d/cwd", (int)pid);
            length = readlink(link, directory, sizeof directory - 1);
            if (length < 0)
            {
                return 0;
            }
            directory[length] = 0;
            if (strlen(directory) + 1 + strlen(arguments + i) >= size)
            {
                return 0;
            }
            sprintf(path, "%s/%s", directory, arguments + i);
        }
        break;
    }

    /* Windows gives the full path without "." and ".." in it. */
    char resolved[PATH_MAX];
    if (realpath(path, resolved) != NULL && strlen(resolved) < size)
    {
        strcpy(path, resolved);
    }
    return 1;
}

BOOL QueryFullProcessImageNameW(HANDLE process, DWORD flags, WCHAR *exeName, DWORD *size)
{
    (void)flags;
    char path[PATH_MAX];
    pid_t pid = pid_from_process_handle(process);
    if (pid == 0)
    {
        errno = ERROR_INVALID_HANDLE;
        return FALSE;
    }
    if (!get_image_path(pid, path, sizeof path))
    {
        errno = ERROR_INVALID_PARAMETER;
        return FALSE;
    }
    long length = utf8_to_utf16(path, exeName, *size);
    if (length < 0)
    {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return FALSE;
    }
    *size = (DWORD)length;
    return TRUE;
}

HANDLE CreateToolhelp32Snapshot(DWORD flags, DWORD processId)
{
    (void)processId;
    DIR *directory = (flags & TH32CS_SNAPPROCESS) ? opendir("/proc") : NULL;
    if (directory == NULL)
    {
        errno = ERROR_NOT_SUPPORTED;
        return (HANDLE)(intptr_t)-1;
    }

    snapshot *taken = calloc(1, sizeof *taken);
    size_t capacity = 0;
    for (struct dirent *entry; (entry = readdir(directory)) != NULL;)
    {
        char *end;
        long pid = strtol(entry->d_name, &end, 10);
        if (*end != 0 || pid <= 0)
        {
            continue;
        }
        if (taken->count == capacity)
        {
            capacity = capacity * 2 + 64;
            taken->pids = realloc(taken->pids, capacity * sizeof *taken->pids);
        }
        taken->pids[taken->count++] = (pid_t)pid;
    }
    closedir(directory);

    taken->next = snapshots;
    snapshots = taken;
    return taken;
}

/* Fills the entry at the snapshot's position; processes that ended since are skipped. */
static BOOL fill_process_entry(snapshot *taken, PROCESSENTRY32W *entry)
{
    for (; taken->position < taken->count; taken->position++)
    {
        pid_t pid = taken->pids[taken->position];
        char path[PATH_MAX];
        int parentPid = parent_pid_of(pid);
        if (parentPid < 0)
        {
            continue;
        }

        if (!get_image_path(pid, path, sizeof path))
        {
            /* Another user's process: its name is all that can be read. */
            snprintf(path, sizeof path, "/proc/%d/comm", (int)pid);
            FILE *file = fopen(path, "r");
            if (file == NULL || fgets(path, sizeof path, file) == NULL)
            {
                path[0] = 0;
            }
            if (file != NULL)
            {
                fclose(file);
            }
            path[strcspn(path, "\n")] = 0;
        }

        memset((char *)entry + sizeof entry->dwSize, 0, sizeof *entry - sizeof entry->dwSize);
        entry->th32ProcessID = (DWORD)pid;
        entry->th32ParentProcessID = (DWORD)parentPid;
        const char *name = strrchr(path, '/') ? strrchr(path, '/') + 1 : path;
        if (utf8_to_utf16(name, entry->szExeFile, MAX_PATH) < 0)
        {
            entry->szExeFile[0] = 0;
        }
        return TRUE;
    }
    errno = ERROR_NO_MORE_FILES;
    return FALSE;
}

static snapshot *find_snapshot(HANDLE handle)
{
    for (snapshot *taken = snapshots; taken != NULL; taken = taken->next)
    {
        if (taken == handle)
        {
            return taken;
        }
    }
    return NULL;
}

BOOL Process32FirstW(HANDLE handle, PROCESSENTRY32W *entry)
{
    snapshot *taken = find_snapshot(handle);
    if (taken == NULL || entry->dwSize < sizeof *entry)
    {
        errno = taken == NULL ? ERROR_INVALID_HANDLE : ERROR_INVALID_PARAMETER;
        return FALSE;
    }
    taken->position = 0;
    return fill_process_entry(taken, entry);
}

BOOL Process32NextW(HANDLE handle, PROCESSENTRY32W *entry)
{
    snapshot *taken = find_snapshot(handle);
    if (taken == NULL || entry->dwSize < sizeof *entry)
    {
        errno = taken == NULL ? ERROR_INVALID_HANDLE : ERROR_INVALID_PARAMETER;
        return FALSE;
    }
    taken->position++;
    return fill_process_entry(taken, entry);
}
