/* Stand-in for RtsBgBlur.dll, the camera background-blur SDK (callers: 022 BGBlurDll).
   The profile is one int: mode bits 0-2, enable bit 3, capability bit 4 (this camera supports blur).
   It is kept in a file (RtsBgBlur.state in TMPDIR), as the camera keeps it across processes.
   SetBlurProfile's key says what the value changes: 0 the enable bit, 1 the mode (as BgDataKey). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

#define BLUR_CAPABLE 0x10

static void state_path(char *path, size_t size)
{
    const char *dir = getenv("TMPDIR");
    snprintf(path, size, "%s/RtsBgBlur.state", dir && *dir ? dir : P_tmpdir);
}

static int32_t load(void)
{
    char path[4096];
    int value = BLUR_CAPABLE;
    state_path(path, sizeof path);
    FILE *file = fopen(path, "r");
    if (file) {
        if (fscanf(file, "%d", &value) != 1)
            value = BLUR_CAPABLE;
        fclose(file);
    }
    return value;
}

static int save(int32_t value)
{
    char path[4096];
    state_path(path, sizeof path);
    FILE *file = fopen(path, "w");
    if (!file)
        return -1;
    fprintf(file, "%d\n", value);
    return fclose(file) == 0 ? 0 : -1;
}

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
