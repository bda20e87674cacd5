/* Stand-in for the McAfee SDK (McSysSecCheck.dll), the entry points that 006 reaches while the SDK's pinned
   hash does not match (this library never matches it): the capability check and the two UI actions, and the
   framework's clean-up. Both actions are supported; each started action is appended as a line
   "<entry point> <context>" to the file that MCAFEE_LOG names, if any. Strings are BSTRs as Mono frees them
   (a 4-byte length in bytes before the UTF-16 text). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define S_OK 0

static uint16_t *bstr(const char *text)
{
    size_t length = strlen(text);
    uint32_t *block = malloc(4 + 2 * (length + 1));
    uint16_t *chars = (uint16_t *)(block + 1);
    *block = (uint32_t)(2 * length);
    for (size_t i = 0; i <= length; i++)
        chars[i] = (unsigned char)text[i];
    return chars;
}

static void record(const char *entryPoint, const uint16_t *context)
{
    const char *path = getenv("MCAFEE_LOG");
    FILE *log = path ? fopen(path, "a") : NULL;
    if (!log)
        return;
    fprintf(log, "%s ", entryPoint);
    for (; context && *context; context++)
        fputc(*context < 128 ? *context : '?', log);
    fputc('\n', log);
    fclose(log);
}

int32_t CapabilityCheck(uint16_t **supportedApis)
{
    *supportedApis = bstr("<CapabilityApi><OpenWSSInContext status=\"0\" /><LaunchMcAfeeBuy status=\"0\" /></CapabilityApi>");
    return S_OK;
}

int32_t OpenWSSInContext(const uint16_t *context)
{
    record("OpenWSSInContext", context);
    return S_OK;
}

int32_t LaunchMcAfeeBuy(void)
{
    record("LaunchMcAfeeBuy", NULL);
    return S_OK;
}

int32_t UninitSecurityFramework(void) { return S_OK; }
