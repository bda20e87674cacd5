/* Stand-in for the touchpad vendor's driver API that 005's SynapticsAPI calls (SynCplSettings and the
   vendor probes): a plain device keeping the feature and property values set through SynCplSettings.
   State lives in a file (SYNCPL_STORE, else SynCpl.state beside this library), read on each call, so that
   every process sees it; one line per value, "<group> <id> <value>" with the group named by its get command:
     7 touchpad property, 9 trackpoint property, 12 feature (1 on, 0 off), 11 five-button probe (id 0),
     0 vendor (id 0: 1 Synaptics, 2 Elan, 0 no device).
   Lines written by hand describe the machine (layout, BIOS state, driver version); lines the driver writes
   end in " s" and are dropped by reset (cmd 5). Absent values come from the defaults below, else 0.
   Every set is kept, whether or not the caller asks to persist it. */
#define _GNU_SOURCE
#include <limits.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "store.h"

enum { SCSE_OK = 0, SCSE_DEVICE_NOT_FOUND = 1, SCSE_NOT_SUPPORTED = 2 };

typedef struct { int group, id, value, set; } Entry;

static const Entry defaults[] = {
    { 0, 0, 1, 0 },              /* a Synaptics device */
    { 7, 0x0100031C, 0x100, 0 }, /* touchpad speed 9 */
    { 9, 0x10000128, 4, 0 },     /* trackpoint speed 4 */
    { 12, 6, 1, 0 },             /* middle button on */
};

/* Features whose state the driver keeps as a device's "disabled" property (1 disabled, 0 enabled). */
static const int linked[][3] = { { 1, 7, 0x10000171 }, { 5, 9, 0x10000171 }, { 0x010001BE, 9, 0x010001BE } };

static Entry entries[512];
static int count;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static const char *store_path(void) { return store_file("SYNCPL_STORE", "SynCpl.state"); }

static void load(void)
{
    char line[128], flag[8];
    count = 0;
    FILE *f = fopen(store_path(), "r");
    if (!f)
        return;
    while (count < 512 && fgets(line, sizeof line, f))
    {
        char *end;
        Entry e = { 0 };
        e.group = (int)strtol(line, &end, 0);
        if (end == line)
            continue;
        e.id = (int)strtol(end, &end, 0);
        e.value = (int)strtol(end, &end, 0);
        e.set = sscanf(end, "%7s", flag) == 1 && flag[0] == 's';
        entries[count++] = e;
    }
    fclose(f);
}

/* Written aside and renamed, so that a reader in another process never sees half a file. */
static void save(void)
{
    const char *file = store_path();
    char temp[PATH_MAX + 8];
    snprintf(temp, sizeof temp, "%s.%d", file, (int)getpid());
    FILE *f = fopen(temp, "w");
    if (!f)
        return;
    for (int i = 0; i < count; i++)
        fprintf(f, "%d %#x %d%s\n", entries[i].group, (unsigned)entries[i].id, entries[i].value, entries[i].set ? " s" : "");
    fclose(f);
    rename(temp, file);
}

static int get(int group, int id)
{
    for (int i = count - 1; i >= 0; i--)
        if (entries[i].group == group && entries[i].id == id)
            return entries[i].value;
    for (size_t i = 0; i < sizeof defaults / sizeof defaults[0]; i++)
        if (defaults[i].group == group && defaults[i].id == id)
            return defaults[i].value;
    return 0;
}

static void put(int group, int id, int value)
{
    for (int i = 0; i < count; i++)
        if (entries[i].group == group && entries[i].id == id)
        {
            entries[i].value = value;
            entries[i].set = 1;
            return;
        }
    if (count < 512)
        entries[count++] = (Entry){ group, id, value, 1 };
}

static const int *link_of(int feature)
{
    for (size_t i = 0; i < sizeof linked / sizeof linked[0]; i++)
        if (linked[i][0] == feature)
            return linked[i];
    return NULL;
}

static int vendor(void)
{
    pthread_mutex_lock(&lock);
    load();
    int value = get(0, 0);
    pthread_mutex_unlock(&lock);
    return value;
}

int IsSynapticsPointingDevice(void) { return vendor() == 1; }
int IsElanPointingDevice(void) { return vendor() == 2; }

/* cmd: 2 launch the advanced settings, 3/4 disable/enable feature, 5 reset, 7/8 touchpad get/set property,
   9/10 trackpoint get/set property, 11 five-button probe, 12 feature state. */
static int settings(unsigned cmd, int *id, int *value)
{
    load();
    if (get(0, 0) == 0)
        return SCSE_DEVICE_NOT_FOUND;
    const int *link = link_of(*id);
    switch (cmd)
    {
    case 2:
        return SCSE_OK;
    case 3:
    case 4:
        if (link)
            put(link[1], link[2], cmd == 3);
        else
            put(12, *id, cmd == 4);
        break;
    case 5:
    {
        int kept = 0;
        for (int i = 0; i < count; i++)
            if (!entries[i].set)
                entries[kept++] = entries[i];
        count = kept;
        break;
    }
    case 7:
    case 9:
        *value = get((int)cmd, *id);
        return SCSE_OK;
    case 8:
    case 10:
        put((int)cmd - 1, *id, *value);
        break;
    case 11:
        return get(11, 0) ? SCSE_OK : SCSE_DEVICE_NOT_FOUND;
    case 12:
        *value = link ? !get(link[1], link[2]) : get(12, *id);
        return SCSE_OK;
    default:
        return SCSE_NOT_SUPPORTED;
    }
    save();
    return SCSE_OK;
}

int SynCplSettings(unsigned cmd, int *id, int *value, int persist)
{
    pthread_mutex_lock(&lock);
    int result = settings(cmd, id, value);
    pthread_mutex_unlock(&lock);
    return result;
}
