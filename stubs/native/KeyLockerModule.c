/* Stand-in for KeyLockerModule.dll, the touchpad and Windows-key lock driver library (caller: 018's LockerAgent), a
   device. Its state is kept in a file shared by every process (KEYLOCKER_STORE, else keylocker.store beside this
   library): the locks the machine has (bit 0 touchpad, bit 1 Windows key), the locks on and the auto-lock switch.
   SetLockStatus(1) locks every lock the machine has, SetLockStatus(0) unlocks them; as the driver does, each lock's
   state is written to the registry (TouchpadStatusEvent, WinKeyStatusEvent), and SetAutoStatus writes the signed-in
   user's auto-lock setting (AutoEnableKeyLock) that the plug-in reads when a game starts. EventHandle takes the plug-in's events
   (mouse change, resume, lock changes): with no device to re-arm here, it leaves the state as it is. */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "monoregistry.h"
#include "store.h"

#define LOCKER_EVENTS "HKEY_LOCAL_MACHINE\\SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Event\\KeyLockerPlugin\\"
#define AUTO_ENABLE "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Data\\AutoEnableSettings\\AutoEnableKeyLock"

static struct { int supported, locked, autoStatus; } store;
static pthread_mutex_t guard = PTHREAD_MUTEX_INITIALIZER; /* one load-change-save at a time */

static const char *store_path(void) { return store_file("KEYLOCKER_STORE", "keylocker.store"); }

/* A new store: touchpad and Windows-key locks, both off. */
static void load(void)
{
    if (!store_load(store_path(), &store, sizeof store)) {
        memset(&store, 0, sizeof store);
        store.supported = 3;
    }
}

static int save(void) { return store_save(store_path(), &store, sizeof store); }

int LoadRequest(void) { return 1; }
int UnloadRequest(void) { return 1; }
void EventHandle(int event) { (void)event; }
int IsSupportKeyLock(void) { return store_read(&guard, load, &store.supported); }
int GetLockStatus(void) { return store_read(&guard, load, &store.locked); }
int GetAutoStatus(void) { return store_read(&guard, load, &store.autoStatus); }

int SetLockStatus(int status)
{
    pthread_mutex_lock(&guard);
    load();
    store.locked = status ? store.supported : 0;
    int saved = save();
    pthread_mutex_unlock(&guard);
    if (!saved)
        return 0;
    if (store.supported & 1)
        registry_set_dword(LOCKER_EVENTS "TouchpadStatusEvent", "TouchpadStatus", store.locked & 1);
    if (store.supported & 2)
        registry_set_dword(LOCKER_EVENTS "WinKeyStatusEvent", "WinKeyStatus", (store.locked >> 1) & 1);
    return 1;
}

int SetAutoStatus(int status)
{
    pthread_mutex_lock(&guard);
    load();
    store.autoStatus = status ? 1 : 0;
    int saved = save();
    pthread_mutex_unlock(&guard);
    char key[512];
    snprintf(key, sizeof key, "%s%s", registry_user_hive(), AUTO_ENABLE);
    if (saved)
        registry_set_dword(key, "AutoEnableKeyLock", store.autoStatus);
    return saved;
}
