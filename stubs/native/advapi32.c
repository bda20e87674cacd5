/* Stand-in for the Windows entry points of advapi32.dll that the parts' start and job paths call. */
#include <stdint.h>

/* Registry notification (caller: 004's start path). A key handle is its hive; the registry itself is Mono's
   managed store, which this library does not see, so no change is ever signalled. */

#define HKEY_CURRENT_USER 0x80000001u
#define HKEY_LOCAL_MACHINE 0x80000002u

int RegOpenKeyEx(uint32_t hKey, const uint16_t *subKey, int options, int samDesired, void **result)
{
    if (hKey != HKEY_CURRENT_USER && hKey != HKEY_LOCAL_MACHINE)
        return 6; /* ERROR_INVALID_HANDLE */
    *result = (void *)(uintptr_t)hKey;
    return 0;
}

int RegNotifyChangeKeyValue(void *key, int watchSubtree, int notifyFilter, void *event, int asynchronous)
{
    return key ? 0 : 6;
}

int RegCloseKey(void *key)
{
    return 0;
}

/* Access tokens and SIDs (caller: 006 WinBioFactors). The token of the current process is that of the Unix
   user running it; its user SID is S-1-22-1-<uid> (the "Unix user" authority). */
#include <string.h>
#include <unistd.h>

typedef struct { uint8_t revision, count, authority[6]; uint32_t sub[2]; } UnixSid;
typedef struct { void *sid; uint32_t attributes; } TokenUser;

int OpenProcessToken(void *process, int access, void **token)
{
    if (process != (void *)(intptr_t)-1)
        return 0;
    *token = (void *)(intptr_t)getuid() + 1; /* never NULL */
    return 1;
}

int GetTokenInformation(void *token, int informationClass, void *buffer, int length, int *returnLength)
{
    *returnLength = sizeof(TokenUser) + sizeof(UnixSid);
    if (informationClass != 1 /* TokenUser */ || !token || length < *returnLength)
        return 0;
    TokenUser *user = buffer;
    UnixSid *sid = (UnixSid *)(user + 1);
    memset(sid, 0, sizeof(UnixSid));
    sid->revision = 1;
    sid->count = 2;
    sid->authority[5] = 22;
    sid->sub[0] = 1;
    sid->sub[1] = (uint32_t)((intptr_t)token - 1);
    user->sid = sid;
    user->attributes = 0;
    return 1;
}

uint32_t GetLengthSid(const uint8_t *sid) { return 8 + 4u * sid[1]; }

int CopySid(uint32_t length, void *destination, const uint8_t *source)
{
    if (length < GetLengthSid(source))
        return 0;
    memcpy(destination, source, GetLengthSid(source));
    return 1;
}
