/* Stand-in for the Windows headers that the stubs in this folder share: the few types, error
 * codes and handle rules that the Pinvoke assembly's calls need, and UTF-16 text conversion
 * (the wrappers pass Windows' wide strings, which are UTF-16 here too). */
#ifndef WIN32STUB_H
#define WIN32STUB_H

#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/types.h>
#include <unistd.h>

typedef int BOOL;
typedef uint32_t DWORD;
typedef uint16_t WCHAR;
typedef void *HANDLE;
#define TRUE 1
#define FALSE 0

/* Windows error codes; Mono reads errno as GetLastError for SetLastError imports. */
#define ERROR_INVALID_HANDLE 6
#define ERROR_NO_MORE_FILES 18
#define ERROR_NOT_SUPPORTED 50
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_SUCH_DOMAIN 1355

/* A process handle made by OpenProcess carries its pid, so that every stub library can read it.
 * (HANDLE)-1 is Windows' pseudo handle of the current process. Any other value, such as a handle
 * of Mono's own Process class, is not a process handle of ours. */
#define PROCESS_HANDLE_BASE 0x40000000L

static inline HANDLE process_handle_from_pid(pid_t pid)
{
    return (HANDLE)(intptr_t)(PROCESS_HANDLE_BASE + 4L * pid);
}

/* The pid of a process handle, or 0 when the handle is not one. */
static inline pid_t pid_from_process_handle(HANDLE handle)
{
    intptr_t value = (intptr_t)handle;
    if (value == -1)
    {
        return getpid();
    }
    if (value >= PROCESS_HANDLE_BASE && value < 2 * PROCESS_HANDLE_BASE && value % 4 == 0)
    {
        return (pid_t)((value - PROCESS_HANDLE_BASE) / 4);
    }
    return 0;
}

/* The parent's pid from /proc/<pid>/stat, or -1 when the process is gone. */
static inline int parent_pid_of(pid_t pid)
{
    char path[64], line[512];
    snprintf(path, sizeof path, "/proc/%d/stat", (int)pid);
    FILE *file = fopen(path, "r");
    if (file == NULL)
    {
        return -1;
    }
    char *read = fgets(line, sizeof line, file);
    fclose(file);
    /* The parent pid follows ") <state> " after the command name, which may hold spaces. */
    char *afterName = read ? strrchr(line, ')') : NULL;
    int parentPid;
    if (afterName == NULL || sscanf(afterName + 1, " %*c %d", &parentPid) != 1)
    {
        return -1;
    }
    return parentPid;
}

/* UTF-16 to UTF-8, cut to the buffer; surrogate pairs are joined. */
static inline void utf16_to_utf8(const WCHAR *text, char *buffer, size_t size)
{
    size_t length = 0;
    for (; text != NULL && *text != 0; text++)
    {
        uint32_t c = *text;
        if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
        }
        char encoded[4];
        size_t count = c < 0x80 ? 1 : c < 0x800 ? 2 : c < 0x10000 ? 3 : 4;
        if (count == 1)
        {
            encoded[0] = (char)c;
        }
        else
        {
            for (size_t i = count - 1; i > 0; i--, c >>= 6)
            {
                encoded[i] = (char)(0x80 | (c & 0x3F));
            }
            encoded[0] = (char)((0xF00 >> count) | c);
        }
        if (length + count >= size)
        {
            break;
        }
        memcpy(buffer + length, encoded, count);
        length += count;
    }
    buffer[length] = 0;
}

/* UTF-8 to UTF-16. Returns the count of WCHARs without the terminating zero, or -1 when they
 * don't fit into size WCHARs with it. */
static inline long utf8_to_utf16(const char *text, WCHAR *buffer, size_t size)
{
    size_t length = 0;
    const unsigned char *p = (const unsigned char *)text;
    while (*p != 0)
    {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more == 3 ? 0x07 : more == 2 ? 0x0F : more == 1 ? 0x1F : 0x7F;
        for (; more > 0 && (*p & 0xC0) == 0x80; more--)
        {
            c = (c << 6) | (*p++ & 0x3F);
        }
        if (c >= 0x10000)
        {
            if (length + 2 >= size)
            {
                return -1;
            }
            buffer[length++] = (WCHAR)(0xD800 + ((c - 0x10000) >> 10));
            buffer[length++] = (WCHAR)(0xDC00 + ((c - 0x10000) & 0x3FF));
        }
        else
        {
            if (length + 1 >= size)
            {
                return -1;
            }
            buffer[length++] = (WCHAR)c;
        }
    }
    if (size == 0)
    {
        return -1;
    }
    buffer[length] = 0;
    return (long)length;
}

#endif
