/* Stand-in for the vendor's USB-charging DLL (callers: 009's USBChargeAgent): the charging mode word that the
   embedded controller keeps, saved in a file (USBCHARGE_STORE, else usbcharge.store beside this library).
   Bits: 0 always-on charging supported, 1 always-on charging on, 2 rapid charging supported, 3 rapid charging off,
   4 power meter present. A new device supports both kinds of charging, both off, and has a power meter;
   a set changes bits 1 and 3 only. Functions return 0 on success. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <stdlib.h>
#include "store.h"

static const char *store_path(void) { return store_file("USBCHARGE_STORE", "usbcharge.store"); }

uint32_t GetUSBChargeMode(uint32_t *mode)
{
    FILE *file = fopen(store_path(), "r");
    if (!file || fscanf(file, "%u", mode) != 1)
        *mode = 0x01 | 0x04 | 0x08 | 0x10;
    if (file)
        fclose(file);
    return 0;
}

uint32_t SetUSBChargeMode(uint32_t mode)
{
    uint32_t current;
    GetUSBChargeMode(&current);
    FILE *file = fopen(store_path(), "w");
    if (!file)
        return 5;
    fprintf(file, "%u\n", (current & ~0x0Au) | (mode & 0x0Au));
    fclose(file);
    return 0;
}
