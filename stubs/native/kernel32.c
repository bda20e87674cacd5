/* Stand-in for the Windows entry points of kernel32.dll that the parts' start and job paths call.
   Each function keeps only the state that its callers' set and get calls share. */
#include <stdint.h>
#include <string.h>

/* Libraries by full path (callers: stubs/Evritra.RuntimeFullPathDllImport, 001): dlopen/dlsym/dlclose;
   GetLongPathName gives the file's resolved path, 0 when it does not exist. */
#include <dlfcn.h>
#include <limits.h>
#include <stdlib.h>

void *LoadLibrary(const char *path) { return dlopen(path, RTLD_NOW); }
void *GetProcAddress(void *module, const char *name) { return module ? dlsym(module, name) : NULL; }
int FreeLibrary(void *module) { return module && dlclose(module) == 0; }

uint32_t GetLongPathName(const char *shortPath, char *longPath, int size)
{
    char resolved[PATH_MAX];
    if (!realpath(shortPath, resolved))
        return 0;
    size_t length = strlen(resolved);
    if (length + 1 > (size_t)size)
        return (uint32_t)(length + 1);
    memcpy(longPath, resolved, length + 1);
    return (uint32_t)length;
}

/* Events (callers: 004's registry watcher): CreateEvent makes an event object (an eventfd, readable while
   signalled); WaitForSingleObject waits until it is signalled or the timeout passes (an auto-reset event is
   reset by the wait). A wait that a signal interrupts (the runtime ending the thread) fails. */
#include <poll.h>
#include <sys/eventfd.h>
#include <unistd.h>

typedef struct { int fd, manualReset; } Event;

void *CreateEvent(void *attributes, int manualReset, int initialState, const uint16_t *name)
{
    Event *event = calloc(1, sizeof(Event));
    event->fd = eventfd(initialState ? 1 : 0, EFD_NONBLOCK);
    event->manualReset = manualReset;
    return event;
}

uint32_t WaitForSingleObject(Event *event, uint32_t milliseconds)
{
    struct pollfd signalled = { event->fd, POLLIN, 0 };
    int ready = poll(&signalled, 1, milliseconds == 0xFFFFFFFFu ? -1 : (int)milliseconds);
    if (ready < 0)
        return 0xFFFFFFFFu; /* WAIT_FAILED */
    if (ready == 0)
        return 0x102u; /* WAIT_TIMEOUT */
    uint64_t count;
    if (!event->manualReset && read(event->fd, &count, sizeof count) < 0)
        return 0x102u;
    return 0; /* WAIT_OBJECT_0 */
}

/* DLL search folders (callers: 021's PathConstants.SetSearchPath): AddDllDirectory returns a cookie for the
   folder; Mono finds the stand-ins beside the assemblies, so no search list is kept. */
void *AddDllDirectory(const uint16_t *path) { return path ? (void *)1 : NULL; }

/* Process handles (caller: 006 WinBioFactors): the current process's pseudo handle (-1, as on Windows);
   closing a handle that the stand-ins gave out keeps nothing to free. */
void *GetCurrentProcess(void) { return (void *)(intptr_t)-1; }
int CloseHandle(void *handle) { return handle != NULL; }

/* Power status (caller: 018's thermal controls): the AC line is online when a mains supply of this machine reports
   online (/sys/class/power_supply/<name>/online with type "Mains"); a machine that reports no supply runs on AC. */
#include <dirent.h>
#include <stdio.h>

typedef struct { uint8_t acLineStatus, batteryFlag, batteryLifePercent, systemStatusFlag; uint32_t lifeTime, fullLifeTime; } SystemPowerStatus;

int GetSystemPowerStatus(SystemPowerStatus *status)
{
    DIR *supplies = opendir("/sys/class/power_supply");
    struct dirent *entry;
    int mains = 0, online = 0;
    while (supplies && (entry = readdir(supplies))) {
        char path[512], text[32] = { 0 };
        snprintf(path, sizeof path, "/sys/class/power_supply/%s/type", entry->d_name);
        FILE *file = fopen(path, "r");
        int isMains = file && fgets(text, sizeof text, file) && !strncmp(text, "Mains", 5);
        if (file)
            fclose(file);
        if (!isMains)
            continue;
        mains = 1;
        snprintf(path, sizeof path, "/sys/class/power_supply/%s/online", entry->d_name);
        file = fopen(path, "r");
        online |= file && fgets(text, sizeof text, file) && text[0] == '1';
        if (file)
            fclose(file);
    }
    if (supplies)
        closedir(supplies);
    memset(status, 0, sizeof *status);
    status->acLineStatus = !mains || online ? 1 : 0;
    status->batteryFlag = 128; /* no battery known */
    status->batteryLifePercent = 255;
    status->lifeTime = status->fullLifeTime = 0xFFFFFFFFu;
    return 1;
}

/* Module names (caller: 018's hotkey launcher; CharSet.Auto, so UTF-8 here): a module is loaded when the runtime
   has loaded a library of that name; a short path is the path itself (Linux paths have no 8.3 form). */
void *GetModuleHandle(const char *name) { return name ? dlopen(name, RTLD_NOW | RTLD_NOLOAD) : dlopen(NULL, RTLD_NOW); }

uint32_t GetShortPathName(const char *path, char *shortPath, uint32_t size)
{
    uint32_t length = (uint32_t)strlen(path);
    if (!shortPath || size <= length)
        return length + 1;
    memcpy(shortPath, path, length + 1);
    return length;
}
