/* Stand-in for GpuThermalSetting.dll, the graphics card's thermal setting (caller: 018's thermal controls), a device:
   it keeps the thermal mode handed to it last (HandleRequest), in a file shared by every process
   (GPUTHERMAL_STORE, else gputhermal.store beside this library). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "store.h"

static const char *store_path(void) { return store_file("GPUTHERMAL_STORE", "gputhermal.store"); }

int HandleRequest(int mode)
{
    FILE *file = fopen(store_path(), "w");
    if (!file)
        return 0;
    fprintf(file, "%d\n", mode);
    fclose(file);
    return 1;
}
