/* Stand-in for FanManagerModule.dll, the thermal-mode (smart fan) driver library (caller: 018's FanAgent), a device.
   Its state is kept in a file shared by every process (FANMANAGER_STORE, else fanmanager.store beside this library):
   the thermal mode version and supported modes the machine reports, the mode set, the intelligent sub-mode and the
   sub-mode set for each game. As the driver does, a mode set is written to the registry: the caller (ThermalModeReason),
   the mode running (RealStatusEvent) and, unless forced for a game (caller 3), the mode chosen (SmartFanModeEvent). */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <wchar.h>
#include "monoregistry.h"
#include "store.h"

#define PLUGIN_EVENTS "HKEY_LOCAL_MACHINE\\SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Event\\FanManagerPlugin\\"
#define GAMES 32

typedef struct { char path[260]; int submode; } Game;
static struct { int version, modes, mode, submode, games; Game game[GAMES]; } store;
static pthread_mutex_t guard = PTHREAD_MUTEX_INITIALIZER; /* one load-change-save at a time */

static const char *store_path(void) { return store_file("FANMANAGER_STORE", "fanmanager.store"); }

/* A new store: thermal mode version 2 with quiet, balance and performance (bits 1-3), in balance mode. */
static void load(void)
{
    FILE *file = fopen(store_path(), "rb");
    int loaded = file && fread(&store, sizeof store, 1, file) == 1;
    if (file)
        fclose(file);
    if (!loaded) {
        memset(&store, 0, sizeof store);
        store.version = 2;
        store.modes = 0xE;
        store.mode = 2;
    }
}

static void save(void)
{
    FILE *file = fopen(store_path(), "wb");
    if (file) {
        fwrite(&store, sizeof store, 1, file);
        fclose(file);
    }
}

int LoadRequest(void) { load(); return 1; }
int UnloadRequest(void) { return 1; }
void EventHandle(int event) { (void)event; }

int IsSupport(void)
{
    load();
    return (store.version << 16) | store.modes;
}

int SetSmartFan(int mode, int caller)
{
    pthread_mutex_lock(&guard);
    load();
    int known = mode >= 1 && mode <= 15 && (store.modes & (1 << mode));
    if (known) {
        store.mode = mode;
        save();
    }
    pthread_mutex_unlock(&guard);
    if (!known)
        return 0;
    registry_set_dword(PLUGIN_EVENTS "ThermalModeReason", "Caller", caller);
    registry_set_dword(PLUGIN_EVENTS "RealStatusEvent", "SmartFanMode", mode);
    if (caller != 3)
        registry_set_dword(PLUGIN_EVENTS "SmartFanModeEvent", "SmartFanMode", mode);
    return 1;
}

int GetSettingStatus(void) { load(); return store.mode; }
int GetRealStatus(void) { load(); return store.mode; }

int EX_SetIntelligentSubMode(int submode)
{
    pthread_mutex_lock(&guard);
    load();
    store.submode = submode;
    save();
    pthread_mutex_unlock(&guard);
    return 1;
}

int EX_GetIntelligentSubMode(void) { load(); return store.submode; }

/* The sub-mode set for a game (by its path, UTF-16); -1 when none is. */
int EX_GetGameSubmode(const uint16_t *path)
{
    char narrow[260] = { 0 };
    for (int i = 0; path && path[i] && i < 259; i++)
        narrow[i] = (char)path[i];
    load();
    for (int i = 0; i < store.games; i++)
        if (!strcasecmp(store.game[i].path, narrow))
            return store.game[i].submode;
    return -1;
}
