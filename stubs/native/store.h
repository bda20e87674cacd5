/* Shared by the device stand-ins here: the file that keeps a stand-in's state between processes. It is the file
   that the environment variable names, else a file of the given name beside the stand-in's library. */
#ifndef STORE_H
#define STORE_H
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static const char *store_file(const char *variable, const char *name)
{
    static char path[4096];
    const char *fromEnvironment = getenv(variable);
    Dl_info info;
    if (fromEnvironment)
        return fromEnvironment;
    dladdr((void *)store_file, &info);
    snprintf(path, sizeof path - 64, "%s", info.dli_fname);
    char *slash = strrchr(path, '/');
    strcpy(slash ? slash + 1 : path, name);
    return path;
}
#endif
