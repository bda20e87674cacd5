/* Stand-in for the device's sensor and dock library (DeviceSensorDock.dll) that 014's sensor threads call.
   It keeps the device state (dock state, posture mode) and the callbacks registered for it.
   The app's side: GetDeviceDockState, DeviceDockState (reports the dock state once), DeviceDock (one
   callback on the next dock change), RegisterOrientationChangeEvent and RegisterModeChangeEvent (each registers
   the sensor event handler with its callback), UnregisterEventHandler (no posture or orientation callback fires
   until a callback is registered again) and StopDockDeviceCallback.
   The device's side: SetDeviceDockState, SetDeviceMode and RotateDevice change the state and call
   the registered callbacks on the caller's thread. */
#include <pthread.h>
#include <stddef.h>

typedef void (*int_callback)(int);
typedef void (*void_callback)(void);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int dock_state = 0;
static int device_mode = 1; /* Laptop */
static int_callback dock_callback, mode_callback;
static void_callback orientation_callback;
static int handler_registered;

int GetDeviceDockState(int refresh) { (void)refresh; return dock_state; }

void DeviceDockState(int_callback callback) { if (callback) callback(dock_state); }

void DeviceDock(int_callback callback)
{
    pthread_mutex_lock(&lock);
    dock_callback = callback;
    pthread_mutex_unlock(&lock);
}

void RegisterOrientationChangeEvent(void_callback callback)
{
    pthread_mutex_lock(&lock);
    orientation_callback = callback;
    handler_registered = 1;
    pthread_mutex_unlock(&lock);
}

void RegisterModeChangeEvent(int_callback callback)
{
    pthread_mutex_lock(&lock);
    mode_callback = callback;
    handler_registered = 1;
    pthread_mutex_unlock(&lock);
}

void UnregisterEventHandler(void)
{
    pthread_mutex_lock(&lock);
    handler_registered = 0;
    pthread_mutex_unlock(&lock);
}

void StopDockDeviceCallback(void)
{
    pthread_mutex_lock(&lock);
    dock_callback = NULL;
    pthread_mutex_unlock(&lock);
}

void SetDeviceDockState(int state)
{
    pthread_mutex_lock(&lock);
    int changed = state != dock_state;
    int_callback callback = changed ? dock_callback : NULL;
    dock_state = state;
    if (callback)
        dock_callback = NULL; /* one change per DeviceDock call */
    pthread_mutex_unlock(&lock);
    if (callback)
        callback(state);
}

void SetDeviceMode(int mode)
{
    pthread_mutex_lock(&lock);
    int_callback callback = handler_registered && mode != device_mode ? mode_callback : NULL;
    device_mode = mode;
    pthread_mutex_unlock(&lock);
    if (callback)
        callback(mode);
}

void RotateDevice(void)
{
    pthread_mutex_lock(&lock);
    void_callback callback = handler_registered ? orientation_callback : NULL;
    pthread_mutex_unlock(&lock);
    if (callback)
        callback();
}
