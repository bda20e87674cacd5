/* Stand-in for RtsBgBlur.dll, the camera background-blur SDK (callers: 022 BGBlurDll).
   The profile is one int: mode bits 0-2, enable bit 3, capability bit 4 (this camera supports blur).
   It is kept in a file shared by every process (RTSBGBLUR_STORE, else RtsBgBlur.state beside this library),
   as the camera keeps it across processes.
   SetBlurProfile's key says what the value changes: 0 the enable bit, 1 the mode (as BgDataKey). */
#define _GNU_SOURCE
#include <stdint.h>
#include "store.h"

#define BLUR_CAPABLE 0x10

static const char *store_path(void) { return store_file("RTSBGBLUR_STORE", "RtsBgBlur.state"); }

static int32_t load(void)
{
    int32_t value;
    return store_load(store_path(), &value, sizeof value) ? value : BLUR_CAPABLE;
}

static int save(int32_t value) { return store_save(store_path(), &value, sizeof value) ? 0 : -1; }

int32_t GetBlurProfile(intptr_t *data)
{
    if (!data)
        return -1;
    *data = load();
    return 0;
}

int32_t SetBlurProfile(int32_t key, int32_t value)
{
    int32_t profile = load();
    if (key == 0)
        profile = (profile & ~0x8) | (value & 0x8);
    else if (key == 1)
        profile = (profile & ~0x7) | (value & 0x7);
    else
        return -1;
    return save(profile);
}
