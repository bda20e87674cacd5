/* Stand-in for the Windows entry points of kernel32.dll that the parts' start and job paths call.
   Each function keeps only the state that its callers' set and get calls share. */
#include <stdint.h>
#include <string.h>
