/* Stand-in for the Windows entry points of psapi.dll (caller: 018's hotkey launcher): a module's file name, for a
   module of this process (the handle GetModuleHandle gave: a library the runtime has loaded). CharSet.Auto: UTF-8. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <link.h>
#include <stdint.h>
#include <string.h>

int GetModuleFileNameEx(void *process, void *module, char *fileName, int size)
{
    struct link_map *map = NULL;
    if (!module || dlinfo(module, RTLD_DI_LINKMAP, &map) != 0 || !map || !map->l_name || size <= 0)
        return 0;
    strncpy(fileName, map->l_name, (size_t)size - 1);
    fileName[size - 1] = 0;
    return (int)strlen(fileName);
}
