/* Stand-in for NetworkBoostModule.dll, the network boost (traffic priority) driver library (caller: 018's
   NetworkSettingsAgent), a device. The processes using the network are this machine's: those with a socket open
   (/proc/<pid>/fd), by name and program path. The boost list, the games being boosted and whether the filter driver
   is installed are kept in a file shared by every process (NETWORKBOOST_STORE, else networkboost.store beside this
   library). Strings are UTF-16, as the caller marshals them; a call that fails returns 1. */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>
#include "store.h"

#define PATHS 64
#define NAME 260
#define ICON 102400

typedef struct { uint16_t description[NAME]; uint16_t icon[ICON]; uint16_t path[NAME]; } ProcessInfo;
typedef struct { uint16_t path[NAME]; } GamePath;
static struct { int driver, count, boosted; char list[PATHS][NAME]; char games[PATHS][NAME]; } store;

static const char *store_path(void) { return store_file("NETWORKBOOST_STORE", "networkboost.store"); }

static void load(void)
{
    if (!store_load(store_path(), &store, sizeof store))
        memset(&store, 0, sizeof store);
}

static int save(void) { return store_save(store_path(), &store, sizeof store); }

static void narrow(const uint16_t *wide, char *out)
{
    int i = 0;
    for (; wide && wide[i] && i < NAME - 1; i++)
        out[i] = (char)wide[i];
    out[i] = 0;
}

static void widen(const char *text, uint16_t *out, int size)
{
    int i = 0;
    for (; text[i] && i < size - 1; i++)
        out[i] = (uint8_t)text[i];
    out[i] = 0;
}

static void describe(const char *path, ProcessInfo *info)
{
    const char *slash = strrchr(path, '/');
    memset(info, 0, sizeof *info);
    widen(slash ? slash + 1 : path, info->description, NAME);
    widen(path, info->path, NAME);
}

void InitDll(void) {}
int GetCapability(void) { return 1; }
int GetDrvierStatus(void) { load(); return store.driver ? 0 : 1; }

void InitDriver(void)
{
    load();
    store.driver = 1;
    save();
}

/* The app is gone: the filter driver and the app's boost list go too. */
void UninstallUWP(void)
{
    memset(&store, 0, sizeof store);
    save();
}

/* The program paths of the processes with a socket open (at most max; paths may be NULL to count). */
static int using_network(char paths[][NAME], int max)
{
    int count = 0;
    DIR *proc = opendir("/proc");
    struct dirent *entry;
    while (proc && (entry = readdir(proc)) && count < max) {
        char dir[64], link[NAME], target[NAME];
        if (entry->d_name[0] < '1' || entry->d_name[0] > '9')
            continue;
        snprintf(dir, sizeof dir, "/proc/%s/fd", entry->d_name);
        DIR *fds = opendir(dir);
        struct dirent *fd;
        int socket = 0;
        while (fds && !socket && (fd = readdir(fds))) {
            snprintf(link, sizeof link, "%s/%s", dir, fd->d_name);
            ssize_t length = readlink(link, target, sizeof target - 1);
            socket = length > 0 && !strncmp(target, "socket:", 7);
        }
        if (fds)
            closedir(fds);
        snprintf(link, sizeof link, "/proc/%s/exe", entry->d_name);
        ssize_t length = socket ? readlink(link, target, sizeof target - 1) : -1;
        if (length <= 0)
            continue;
        target[length] = 0;
        int seen = 0;
        for (int i = 0; paths && i < count && !seen; i++)
            seen = !strcmp(paths[i], target);
        if (!seen) {
            if (paths)
                strcpy(paths[count], target);
            count++;
        }
    }
    if (proc)
        closedir(proc);
    return count;
}

static char found[PATHS][NAME];

int GetNetUsingProNum(void) { return using_network(found, PATHS); }

void GetNetUsingPro(ProcessInfo *list)
{
    int count = using_network(found, PATHS);
    for (int i = 0; i < count; i++)
        describe(found[i], &list[i]);
}

int GetNetBstLstNum(void) { load(); return store.count; }

void GetProInNetBstLst(ProcessInfo *list)
{
    load();
    for (int i = 0; i < store.count; i++)
        describe(store.list[i], &list[i]);
}

int AddNetBstLst(const uint16_t *wide)
{
    char path[NAME];
    narrow(wide, path);
    load();
    for (int i = 0; i < store.count; i++)
        if (!strcasecmp(store.list[i], path))
            return 0;
    if (!path[0] || store.count == PATHS)
        return 1;
    strcpy(store.list[store.count++], path);
    return save() ? 0 : 1;
}

int DelNetBstLst(const uint16_t *wide)
{
    char path[NAME];
    narrow(wide, path);
    load();
    for (int i = 0; i < store.count; i++)
        if (!strcasecmp(store.list[i], path)) {
            memmove(store.list[i], store.list[i + 1], (size_t)(store.count - i - 1) * NAME);
            store.count--;
            return save() ? 0 : 1;
        }
    return 1;
}

/* The games whose traffic goes first, while they run. */
int StartNetBst(const GamePath *games, int count)
{
    load();
    if (!store.driver)
        return 1;
    store.boosted = 0;
    for (int i = 0; i < count && i < PATHS; i++)
        narrow(games[i].path, store.games[store.boosted++]);
    return save() ? 0 : 1;
}

int StopNetBst(const GamePath *games, int count)
{
    load();
    store.boosted = 0;
    return save() ? 0 : 1;
}
