/* Stand-in for the Windows entry points of user32.dll that the parts' start and job paths call. */
#include <stdint.h>
#include <stdlib.h>

/* Power-setting and device notifications for a window (caller: the gaming plug-ins' message window). A
   registration is a handle the caller gives back to unregister; no power or device message is sent here. */
void *RegisterPowerSettingNotification(void *window, const void *setting, int flags) { return window ? malloc(1) : NULL; }
int UnregisterPowerSettingNotification(void *handle) { free(handle); return handle != NULL; }
void *RegisterDeviceNotification(void *window, const void *filter, int flags) { return window && filter ? malloc(1) : NULL; }
int UnregisterDeviceNotification(void *handle) { free(handle); return handle != NULL; }

/* MapVirtualKey (caller: 018's macro-key setup): scan code to virtual key (MAPVK_VSC_TO_VK, 1) and back (0) for
   the keys of the set-1 scan code table that map one to one: letters, digits and function keys. */
static const uint8_t letters[26] = { 0x1E, 0x30, 0x2E, 0x20, 0x12, 0x21, 0x22, 0x23, 0x17, 0x24, 0x25, 0x26, 0x32,
                                     0x31, 0x18, 0x19, 0x10, 0x13, 0x1F, 0x14, 0x16, 0x2F, 0x11, 0x2D, 0x15, 0x2C };

unsigned MapVirtualKey(unsigned code, unsigned type)
{
    for (int i = 0; i < 26; i++)
        if (type == 1 ? code == letters[i] : code == 'A' + (unsigned)i)
            return type == 1 ? 'A' + (unsigned)i : letters[i];
    for (unsigned d = 1; d <= 10; d++) /* '1'..'9', '0': scan 0x02..0x0B */
        if (type == 1 ? code == d + 1 : code == '0' + d % 10)
            return type == 1 ? '0' + d % 10 : d + 1;
    for (unsigned f = 0; f < 10; f++) /* F1..F10: scan 0x3B..0x44, VK 0x70.. */
        if (type == 1 ? code == 0x3B + f : code == 0x70 + f)
            return type == 1 ? 0x70 + f : 0x3B + f;
    return 0;
}
