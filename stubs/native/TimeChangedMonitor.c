/* Stand-in for TimeChangedMonitor.dll (004's plug-in): it hands the system's time-change and display-change
   notifications to the callbacks registered with CallbackRegistry. No such window messages arrive here,
   so RunTimeChangedMonitor returns at once and the callbacks are never called. */

typedef void (*Callback)(void);

void CallbackRegistry(Callback callback, Callback callback2)
{
}

void RunTimeChangedMonitor(void *hwnd, void *hinstance, const char *cmdLine, int cmdShow)
{
}
