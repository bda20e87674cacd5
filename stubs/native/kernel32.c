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
