/* Stand-in for wintrust.dll: WinVerifyTrust checks a file's embedded Authenticode signature by
 * handing the file to osslsigncode ("osslsigncode verify", apt package osslsigncode), which checks
 * the signature over the file's contents and its chain to this machine's trusted roots. Without
 * osslsigncode nothing can be verified, so every file is refused. */
#include <sys/wait.h>
#include <fcntl.h>
#include "win32stub.h"

#define TRUST_E_SUBJECT_NOT_TRUSTED ((int32_t)0x800B0004)

typedef struct
{
    DWORD cbStruct;
    const WCHAR *pcwszFilePath;
    HANDLE hFile;
    void *pgKnownSubject;
} WINTRUST_FILE_INFO;

typedef struct
{
    DWORD cbStruct;
    void *pPolicyCallbackData;
    void *pSIPClientData;
    DWORD dwUIChoice;
    DWORD fdwRevocationChecks;
    DWORD dwUnionChoice;
    WINTRUST_FILE_INFO *pFile;
} WINTRUST_DATA;

int32_t WinVerifyTrust(HANDLE window, void *actionId, WINTRUST_DATA *data)
{
    (void)window;
    (void)actionId;
    char path[4096];
    utf16_to_utf8(data->pFile->pcwszFilePath, path, sizeof path);

    pid_t child = fork();
    if (child == 0)
    {
        int devNull = open("/dev/null", O_WRONLY);
        dup2(devNull, STDOUT_FILENO);
        dup2(devNull, STDERR_FILENO);
        execlp("osslsigncode", "osslsigncode", "verify", "-in", path, (char *)NULL);
        _exit(127);
    }
    int status;
    if (child < 0 || waitpid(child, &status, 0) != child || !WIFEXITED(status) || WEXITSTATUS(status) != 0)
    {
        return TRUST_E_SUBJECT_NOT_TRUSTED;
    }
    return 0;
}
