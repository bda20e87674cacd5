/* Stand-in for powrprof.dll, the Windows power-scheme API (callers: 009's PowerPlanAgent).
   The schemes are kept in a file (POWRPROF_STORE, else powrprof.store beside this library): each has a GUID, a
   friendly name (UTF-16) and the AC values written to it; one is active. A new store holds the three schemes
   Windows ships (Balanced active) with no values written; a value never written reads 0, and restoring a scheme's
   defaults drops the values written to it. Memory handed out is freed by the caller (LocalFree). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "store.h"

typedef uint32_t DWORD;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { GUID sub, setting; DWORD ac; } Value;
typedef struct { GUID guid; uint16_t name[64]; int count; Value values[32]; } Scheme;
static struct { int count; GUID active; Scheme schemes[16]; } store;

enum { OK = 0, NOT_FOUND = 2, ACCESS_DENIED = 5, NO_MEMORY = 8, INVALID_PARAMETER = 87, MORE_DATA = 234, NO_MORE_ITEMS = 259 };

static const char *store_path(void) { return store_file("POWRPROF_STORE", "powrprof.store"); }

static void add_scheme(const char *guid, const char *name)
{
    Scheme *scheme = &store.schemes[store.count++];
    GUID *g = &scheme->guid;
    sscanf(guid, "%8x-%4hx-%4hx-%2hhx%2hhx-%2hhx%2hhx%2hhx%2hhx%2hhx%2hhx", &g->d1, &g->d2, &g->d3,
           &g->d4[0], &g->d4[1], &g->d4[2], &g->d4[3], &g->d4[4], &g->d4[5], &g->d4[6], &g->d4[7]);
    for (int i = 0; name[i] && i < 63; i++)
        scheme->name[i] = (uint8_t)name[i];
}

static void load(void)
{
    if (store_load(store_path(), &store, sizeof store))
        return;
    memset(&store, 0, sizeof store);
    add_scheme("381b4222-f694-41f0-9685-ff5bb260df2e", "Balanced");
    add_scheme("8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c", "High performance");
    add_scheme("a1841308-3541-4fab-bc81-f71556f20b4a", "Power saver");
    store.active = store.schemes[0].guid;
}

static DWORD save(void) { return store_save(store_path(), &store, sizeof store) ? OK : ACCESS_DENIED; }

static Scheme *find(const GUID *guid)
{
    for (int i = 0; guid && i < store.count; i++)
        if (!memcmp(&store.schemes[i].guid, guid, sizeof(GUID)))
            return &store.schemes[i];
    return NULL;
}

static Value *find_value(Scheme *scheme, const GUID *sub, const GUID *setting, int create)
{
    for (int i = 0; i < scheme->count; i++)
        if (!memcmp(&scheme->values[i].sub, sub, sizeof(GUID)) && !memcmp(&scheme->values[i].setting, setting, sizeof(GUID)))
            return &scheme->values[i];
    if (!create || scheme->count == 32)
        return NULL;
    Value *value = &scheme->values[scheme->count++];
    value->sub = *sub;
    value->setting = *setting;
    return value;
}

DWORD PowerGetActiveScheme(void *rootKey, GUID **active)
{
    load();
    *active = malloc(sizeof(GUID));
    **active = store.active;
    return OK;
}

DWORD PowerSetActiveScheme(void *rootKey, const GUID *guid)
{
    load();
    if (!find(guid))
        return NOT_FOUND;
    store.active = *guid;
    return save();
}

DWORD PowerEnumerate(void *rootKey, const GUID *schemeGuid, const GUID *subGroup, DWORD accessFlags, DWORD index, GUID *buffer, DWORD *size)
{
    const DWORD ACCESS_SCHEME = 16;
    load();
    if (schemeGuid || subGroup || accessFlags != ACCESS_SCHEME)
        return INVALID_PARAMETER;
    if (index >= (DWORD)store.count)
        return NO_MORE_ITEMS;
    if (!buffer || *size < sizeof(GUID)) {
        *size = sizeof(GUID);
        return buffer ? MORE_DATA : OK;
    }
    *buffer = store.schemes[index].guid;
    *size = sizeof(GUID);
    return OK;
}

DWORD PowerReadFriendlyName(void *rootKey, const GUID *schemeGuid, const GUID *subGroup, const GUID *setting, uint8_t *buffer, DWORD *size)
{
    load();
    Scheme *scheme = find(schemeGuid);
    if (!scheme || subGroup || setting)
        return NOT_FOUND;
    DWORD length = 0;
    while (scheme->name[length])
        length++;
    DWORD bytes = (length + 1) * 2;
    if (!buffer || *size < bytes) {
        *size = bytes;
        return buffer ? MORE_DATA : OK;
    }
    memcpy(buffer, scheme->name, bytes);
    *size = bytes;
    return OK;
}

DWORD PowerWriteFriendlyName(void *rootKey, const GUID *schemeGuid, const GUID *subGroup, const GUID *setting, const uint8_t *buffer, DWORD size)
{
    load();
    Scheme *scheme = find(schemeGuid);
    if (!scheme || subGroup || setting)
        return NOT_FOUND;
    memset(scheme->name, 0, sizeof scheme->name);
    memcpy(scheme->name, buffer, size < sizeof scheme->name - 2 ? size : sizeof scheme->name - 2);
    return save();
}

DWORD PowerReadACValueIndex(void *rootKey, const GUID *schemeGuid, const GUID *subGroup, const GUID *setting, DWORD *acValue)
{
    load();
    Scheme *scheme = find(schemeGuid);
    if (!scheme || !subGroup || !setting)
        return NOT_FOUND;
    Value *value = find_value(scheme, subGroup, setting, 0);
    *acValue = value ? value->ac : 0;
    return OK;
}

DWORD PowerWriteACValueIndex(void *rootKey, const GUID *schemeGuid, const GUID *subGroup, const GUID *setting, DWORD acValue)
{
    load();
    Scheme *scheme = find(schemeGuid);
    if (!scheme || !subGroup || !setting)
        return NOT_FOUND;
    Value *value = find_value(scheme, subGroup, setting, 1);
    if (!value)
        return NO_MEMORY;
    value->ac = acValue;
    return save();
}

DWORD PowerDuplicateScheme(void *rootKey, const GUID *source, GUID **destination)
{
    load();
    Scheme *original = find(source);
    if (!original)
        return NOT_FOUND;
    if (store.count == 16)
        return NO_MEMORY;
    Scheme *copy = &store.schemes[store.count++];
    *copy = *original;
    FILE *random = fopen("/dev/urandom", "rb");
    if (!random || fread(&copy->guid, sizeof(GUID), 1, random) != 1)
        copy->guid.d1 ^= (uint32_t)rand() ^ (uint32_t)store.count;
    if (random)
        fclose(random);
    copy->guid.d3 = (uint16_t)((copy->guid.d3 & 0x0fff) | 0x4000);
    if (!*destination)
        *destination = malloc(sizeof(GUID));
    **destination = copy->guid;
    return save();
}

DWORD PowerDeleteScheme(void *rootKey, const GUID *guid)
{
    load();
    Scheme *scheme = find(guid);
    if (!scheme)
        return NOT_FOUND;
    if (!memcmp(guid, &store.active, sizeof(GUID)))
        return ACCESS_DENIED;
    memmove(scheme, scheme + 1, (size_t)(store.schemes + store.count - scheme - 1) * sizeof(Scheme));
    store.count--;
    return save();
}

DWORD PowerRestoreIndividualDefaultPowerScheme(const GUID *guid)
{
    load();
    Scheme *scheme = find(guid);
    if (!scheme)
        return NOT_FOUND;
    scheme->count = 0;
    return save();
}

/* Suspend and resume notifications (caller: the gaming plug-ins' start path): a registration is a handle the
   caller gives back to unregister; this machine is not suspended under the host, so the callback is never called. */
typedef struct { void *callback, *context; } SubscribeParameters;

DWORD PowerRegisterSuspendResumeNotification(DWORD flags, SubscribeParameters *recipient, void **registration)
{
    const DWORD DEVICE_NOTIFY_CALLBACK = 2;
    if (flags != DEVICE_NOTIFY_CALLBACK || !recipient || !recipient->callback || !registration)
        return INVALID_PARAMETER;
    *registration = malloc(sizeof(SubscribeParameters));
    memcpy(*registration, recipient, sizeof(SubscribeParameters));
    return OK;
}

DWORD PowerUnregisterSuspendResumeNotification(void *registration)
{
    free(registration);
    return registration ? OK : INVALID_PARAMETER;
}

/* What the machine's power management can do (SYSTEM_POWER_CAPABILITIES): sleep states from /sys/power/state
   (S3 "mem", S4 "disk") and modern standby (AoAc) from /sys/power/mem_sleep offering "s2idle" only. */
uint8_t GetPwrCapabilities(uint8_t *capabilities)
{
    char states[128] = { 0 }, sleep[128] = { 0 };
    FILE *file = fopen("/sys/power/state", "r");
    if (file) {
        if (!fgets(states, sizeof states, file))
            states[0] = 0;
        fclose(file);
    }
    file = fopen("/sys/power/mem_sleep", "r");
    if (file) {
        if (!fgets(sleep, sizeof sleep, file))
            sleep[0] = 0;
        fclose(file);
    }
    memset(capabilities, 0, 76);
    capabilities[0] = 1;                              /* PowerButtonPresent */
    capabilities[5] = strstr(states, "mem") != NULL;  /* SystemS3 */
    capabilities[6] = strstr(states, "disk") != NULL; /* SystemS4 */
    capabilities[18] = strstr(sleep, "s2idle") != NULL && strstr(sleep, "deep") == NULL; /* AoAc */
    return 1;
}
