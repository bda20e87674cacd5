/* Stand-in for EventMonitor.dll (callers: 022 CameraAccess): RunCustomMonitor watches the Quickshot hotkey
   and runs the camera when it is pressed. This machine has no such hotkey, so there is nothing to watch and
   the monitor returns at once. */
#include <stdint.h>

void RunCustomMonitor(void *hwnd, void *hinstance, const uint16_t *cmdLine, int cmdShow)
{
}
