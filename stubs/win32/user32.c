/* Stand-in for user32.dll. There are no windows here: EnumWindows calls back for none and every
 * window call answers as for a window that isn't there. MessageBox writes its caption, text and
 * buttons to stderr and reads the answer from stdin; at the end of input it takes the first
 * button. */
#include "win32stub.h"

#include <ctype.h>
#include <strings.h>

typedef BOOL (*WNDENUMPROC)(HANDLE window, int lParam);

BOOL EnumWindows(WNDENUMPROC callback, int lParam)
{
    (void)callback;
    (void)lParam;
    return TRUE;
}

HANDLE GetActiveWindow(void)
{
    return NULL;
}

BOOL IsWindowVisible(HANDLE window)
{
    (void)window;
    return FALSE;
}

BOOL ShowWindow(HANDLE window, int command)
{
    (void)window;
    (void)command;
    return FALSE;
}

DWORD GetWindowThreadProcessId(HANDLE window, DWORD *processId)
{
    (void)window;
    if (processId != NULL)
    {
        *processId = 0;
    }
    errno = ERROR_INVALID_HANDLE;
    return 0;
}

int GetWindowTextW(HANDLE window, WCHAR *text, int maxCount)
{
    (void)window;
    if (maxCount > 0)
    {
        text[0] = 0;
    }
    errno = ERROR_INVALID_HANDLE;
    return 0;
}

int GetClassNameW(HANDLE window, WCHAR *className, int maxCount)
{
    return GetWindowTextW(window, className, maxCount);
}

/* The buttons of each MB_ type (the low four bits) and the IDs they answer. */
static const struct
{
    const char *names[3];
    int ids[3];
} Buttons[] = {
    {{"OK"}, {1}},
    {{"OK", "Cancel"}, {1, 2}},
    {{"Abort", "Retry", "Ignore"}, {3, 4, 5}},
    {{"Yes", "No", "Cancel"}, {6, 7, 2}},
    {{"Yes", "No"}, {6, 7}},
    {{"Retry", "Cancel"}, {4, 2}},
};

int MessageBoxW(HANDLE window, const WCHAR *text, const WCHAR *caption, unsigned int type)
{
    (void)window;
    char textUtf8[8192], captionUtf8[1024], answer[256];
    utf16_to_utf8(text, textUtf8, sizeof textUtf8);
    utf16_to_utf8(caption, captionUtf8, sizeof captionUtf8);

    unsigned int kind = type & 0xF;
    if (kind >= sizeof Buttons / sizeof Buttons[0])
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }

    fprintf(stderr, "[%s] %s\n", captionUtf8, textUtf8);
    for (;;)
    {
        for (int i = 0; i < 3 && Buttons[kind].names[i] != NULL; i++)
        {
            fprintf(stderr, "%s(%c)%s", i == 0 ? "" : " / ", Buttons[kind].names[i][0], Buttons[kind].names[i]);
        }
        fprintf(stderr, "? ");
        fflush(stderr);

        if (fgets(answer, sizeof answer, stdin) == NULL)
        {
            fprintf(stderr, "%s\n", Buttons[kind].names[0]);
            return Buttons[kind].ids[0];
        }
        /* A button is chosen by its first letter or its whole name. */
        char *word = answer + strspn(answer, " \t");
        word[strcspn(word, " \t\r\n")] = 0;
        for (int i = 0; i < 3 && Buttons[kind].names[i] != NULL; i++)
        {
            const char *name = Buttons[kind].names[i];
            if ((strlen(word) == 1 && toupper((unsigned char)word[0]) == name[0]) || strcasecmp(word, name) == 0)
            {
                return Buttons[kind].ids[i];
            }
        }
    }
}
