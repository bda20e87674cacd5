/* Shared by the device stand-ins here: the file that keeps a stand-in's state between processes (the file that the
   environment variable names, else a file of the given name beside the stand-in's library), its load and save, and a
   field read under the stand-in's guard. */
#ifndef STORE_H
#define STORE_H
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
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

/* Reads the state (size bytes) from the file; 0 when there is none (no file, or a shorter one). */
static int store_load(const char *path, void *state, size_t size)
{
    FILE *file = fopen(path, "rb");
    int loaded = file && fread(state, size, 1, file) == 1;
    if (file)
        fclose(file);
    return loaded;
}

/* Writes the state (size bytes) to the file; 0 when it cannot be opened. */
static int store_save(const char *path, const void *state, size_t size)
{
    FILE *file = fopen(path, "wb");
    if (!file)
        return 0;
    fwrite(state, size, 1, file);
    fclose(file);
    return 1;
}

/* A field of the state, loaded under the stand-in's guard: a reader's load may not land inside another thread's change. */
static int store_read(pthread_mutex_t *guard, void (*load)(void), const int *field)
{
    pthread_mutex_lock(guard);
    load();
    int value = *field;
    pthread_mutex_unlock(guard);
    return value;
}
#endif
