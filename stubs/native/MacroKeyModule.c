/* Stand-in for MacroKeyModule.dll, the macro-key driver library (caller: 021's MacroKeyAgent). It keeps only
   the state its set and get calls share: macros 1-10 (loop, delay, key strokes), which key runs which macro,
   and the last recording. The macros and key maps are read from a file by InitDll and written by SaveMacroKeyXML
   (MACROKEY_STORE, else macrokey.store beside this library). No keyboard is hooked here, so a recording holds the
   strokes added while it runs. */
#include "store.h"
#include <stdint.h>
#include <string.h>

#define MACROS 10
#define STROKES 64
#define MAPS 32

typedef struct { uint32_t key, status, delay; } Stroke;
typedef struct { uint32_t loop, delay, count; Stroke strokes[STROKES]; } Macro;
typedef struct { uint32_t originalKey, macroName; } KeyMap;
typedef struct { uint32_t macroName, loop, delay; } MacroAttribute;

static struct { Macro macros[MACROS + 1]; KeyMap maps[MAPS]; int mapCount; } store;
static Macro recording;
static int recordingMacro;

static Macro *macro(int name) { return name >= 1 && name <= MACROS ? &store.macros[name] : NULL; }

static const char *store_path(void) { return store_file("MACROKEY_STORE", "macrokey.store"); }

void InitDll(void) { if (!store_load(store_path(), &store, sizeof store)) memset(&store, 0, sizeof store); }
void UnInitDll(void) {}
void SaveMacroKeyXML(void) { store_save(store_path(), &store, sizeof store); }

void StartRecord(int name, int delay, int loop)
{
    memset(&recording, 0, sizeof recording);
    recording.delay = delay;
    recording.loop = loop;
    recordingMacro = name;
}

/* Ends the recording; unless it ended on an exception, the strokes become the macro's. */
void StopRecord(int exception)
{
    Macro *m = macro(recordingMacro);
    if (m && !exception)
        *m = recording;
    recordingMacro = 0;
}

/* Clears one macro, or every macro and key map for 0. */
void SetClear(int name)
{
    if (name == 0) {
        memset(store.macros, 0, sizeof store.macros);
        store.mapCount = 0;
    } else if (macro(name)) {
        store.macros[name].count = 0;
    }
}

void SetMacroLoop(int name, int loop) { if (macro(name)) store.macros[name].loop = loop; }
void SetMacroIsSupportDelay(int name, int delay) { if (macro(name)) store.macros[name].delay = delay; }

void AddMacroKey(int name, int key, int status, int delay)
{
    Macro *m = name == recordingMacro ? &recording : macro(name);
    if (m && m->count < STROKES)
        m->strokes[m->count++] = (Stroke){ (uint32_t)key, (uint32_t)status, (uint32_t)delay };
}

int GetCount(uint32_t *loop, uint32_t *delay)
{
    *loop = recording.loop;
    *delay = recording.delay;
    return (int)recording.count;
}

void GetItem(int index, uint32_t *key, uint32_t *status, uint32_t *delay)
{
    if (index >= 0 && (uint32_t)index < recording.count) {
        *key = recording.strokes[index].key;
        *status = recording.strokes[index].status;
        *delay = recording.strokes[index].delay;
    }
}

void KeyMapMacro(int key, int name)
{
    for (int i = 0; i < store.mapCount; i++)
        if (store.maps[i].originalKey == (uint32_t)key) { store.maps[i].macroName = name; return; }
    if (store.mapCount < MAPS)
        store.maps[store.mapCount++] = (KeyMap){ (uint32_t)key, (uint32_t)name };
}

int GetKeyMapMacroCount(void) { return store.mapCount; }
void GetKeyMapMacroItem(KeyMap *out) { memcpy(out, store.maps, sizeof(KeyMap) * store.mapCount); }

/* The macros that hold strokes. */
int GetAllMacroCount(void)
{
    int count = 0;
    for (int i = 1; i <= MACROS; i++)
        count += store.macros[i].count > 0;
    return count;
}

void GetAllMacroItems(MacroAttribute *out)
{
    for (int i = 1; i <= MACROS; i++)
        if (store.macros[i].count > 0)
            *out++ = (MacroAttribute){ (uint32_t)i, store.macros[i].loop, store.macros[i].delay };
}

int GetMacroKeyCount(int name) { return macro(name) ? (int)store.macros[name].count : 0; }

void GetMacroKeyItem(int name, int index, uint32_t *key, uint32_t *status, uint32_t *delay)
{
    Macro *m = macro(name);
    if (m && index >= 0 && (uint32_t)index < m->count) {
        *key = m->strokes[index].key;
        *status = m->strokes[index].status;
        *delay = m->strokes[index].delay;
    }
}
