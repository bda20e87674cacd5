/* Stand-in for FanManagerModule.dll, the thermal-mode (smart fan) driver library (caller: 018's FanAgent), a device.
   Its state is kept in a file shared by every process (FANMANAGER_STORE, else fanmanager.store beside this library):
   the thermal mode version and supported modes the machine reports, the mode set and the intelligent sub-mode; no
   game has a sub-mode set here. As the driver does, a mode set is written to the registry: the caller (ThermalModeReason),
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

static struct { int version, modes, mode, submode; } store;
static pthread_mutex_t guard = PTHREAD_MUTEX_INITIALIZER; /* one load-change-save at a time */

static const char *store_path(void) { return store_file("FANMANAGER_STORE", "fanmanager.store"); }

/* A new store: thermal mode version 2 with quiet, balance and performance (bits 1-3), in balance mode. */
static void load(void)
{
    if (!store_load(store_path(), &store, sizeof store)) {
        memset(&store, 0, sizeof store);
        store.version = 2;
        store.modes = 0xE;
        store.mode = 2;
    }
}

static void save(void) { store_save(store_path(), &store, sizeof store); }

int LoadRequest(void) { return 1; }
int UnloadRequest(void) { return 1; }

int IsSupport(void)
{
    pthread_mutex_lock(&guard);
    load();
    int support = (store.version << 16) | store.modes;
    pthread_mutex_unlock(&guard);
    return support;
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

int GetSettingStatus(void) { return store_read(&guard, load, &store.mode); }
int GetRealStatus(void) { return store_read(&guard, load, &store.mode); }

int EX_SetIntelligentSubMode(int submode)
{
    pthread_mutex_lock(&guard);
    load();
    store.submode = submode;
    save();
    pthread_mutex_unlock(&guard);
    return 1;
}

/* The sub-mode set for a game (by its path, UTF-16): none (-1). */
int EX_GetGameSubmode(const uint16_t *path) { return -1; }
