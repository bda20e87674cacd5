/* Stand-in for the Windows entry points of wtsapi32.dll (caller: the gaming plug-ins' message window): session
   change notifications for a window. Registration succeeds for a window; no session message is sent here. */
int WTSRegisterSessionNotification(void *window, int flags) { return window != 0; }
int WTSUnRegisterSessionNotification(void *window) { return window != 0; }
