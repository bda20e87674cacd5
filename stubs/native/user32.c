/* Stand-in for the Windows entry points of user32.dll that the parts' start and job paths call. */
#include <stdint.h>
#include <stdlib.h>

/* Power-setting and device notifications for a window (caller: the gaming plug-ins' message window). A
   registration is a handle the caller gives back to unregister; no power or device message is sent here. */
void *RegisterPowerSettingNotification(void *window, const void *setting, int flags) { return window ? malloc(1) : NULL; }
int UnregisterPowerSettingNotification(void *handle) { free(handle); return handle != NULL; }
void *RegisterDeviceNotification(void *window, const void *filter, int flags) { return window && filter ? malloc(1) : NULL; }
int UnregisterDeviceNotification(void *handle) { free(handle); return handle != NULL; }

/* MapVirtualKey (caller: 018's macro-key setup, which maps scan codes to virtual keys: MAPVK_VSC_TO_VK, 1) for the
   keys of the set-1 scan code table that map one to one: letters, digits and function keys; 0 for any other. */
static const uint8_t letters[26] = { 0x1E, 0x30, 0x2E, 0x20, 0x12, 0x21, 0x22, 0x23, 0x17, 0x24, 0x25, 0x26, 0x32,
                                     0x31, 0x18, 0x19, 0x10, 0x13, 0x1F, 0x14, 0x16, 0x2F, 0x11, 0x2D, 0x15, 0x2C };

unsigned MapVirtualKey(unsigned code, unsigned type)
{
    if (type != 1)
        return 0;
    for (unsigned i = 0; i < 26; i++)
        if (code == letters[i])
            return 'A' + i;
    if (code >= 0x02 && code <= 0x0B) /* '1'..'9', '0' */
        return '0' + (code - 1) % 10;
    if (code >= 0x3B && code <= 0x44) /* F1..F10: VK 0x70.. */
        return 0x70 + code - 0x3B;
    return 0;
}
