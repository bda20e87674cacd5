/* For the device stand-ins here that write registry values, as their drivers do: the registry of this machine is
   the Mono runtime's (managed) store, so the value is written through the runtime that has loaded the library,
   by Microsoft.Win32.Registry.SetValue(key, name, value). The caller is inside a P/Invoke call (a GC-safe region),
   so the call into the runtime runs in a GC-unsafe region. Included by the stand-ins that need it. */
#include <dlfcn.h>
#include <pwd.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

typedef void *(*mono_ptr_fn)();

static int registry_set_dword(const char *key, const char *name, int32_t value)
{
    mono_ptr_fn get_root_domain = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_get_root_domain");
    mono_ptr_fn thread_attach = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_thread_attach");
    mono_ptr_fn get_corlib = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_get_corlib");
    mono_ptr_fn class_from_name = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_class_from_name");
    mono_ptr_fn method_from_name = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    mono_ptr_fn string_new = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_string_new");
    mono_ptr_fn int32_class = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_get_int32_class");
    mono_ptr_fn value_box = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_value_box");
    mono_ptr_fn runtime_invoke = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    mono_ptr_fn enter_unsafe = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_threads_enter_gc_unsafe_region");
    mono_ptr_fn exit_unsafe = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_threads_exit_gc_unsafe_region");
    if (!get_root_domain || !thread_attach || !get_corlib || !class_from_name || !method_from_name || !string_new
        || !int32_class || !value_box || !runtime_invoke || !enter_unsafe || !exit_unsafe)
        return 0;
    void *stackdata = NULL;
    void *cookie = enter_unsafe(&stackdata);
    void *domain = get_root_domain();
    thread_attach(domain);
    void *registry = class_from_name(get_corlib(), "Microsoft.Win32", "Registry");
    void *setValue = registry ? method_from_name(registry, "SetValue", 3) : NULL;
    if (!setValue) {
        exit_unsafe(cookie, &stackdata);
        return 0;
    }
    void *args[3] = { string_new(domain, key), string_new(domain, name), value_box(domain, int32_class(), &value) };
    void *exception = NULL;
    runtime_invoke(setValue, NULL, args, &exception);
    exit_unsafe(cookie, &stackdata);
    return exception == NULL;
}

/* The signed-in user's hive, where a driver writes the user's settings: HKEY_USERS\<SID>\, with the SID that the
   user-information stand-in gives (USER_SID, else one derived from the user's name in the same way). */
static const char *registry_user_hive(void)
{
    static char hive[128];
    const char *sid = getenv("USER_SID");
    char derived[64];
    if (!sid || !*sid) {
        struct passwd *user = getpwuid(getuid());
        uint32_t hash = 2166136261u;
        for (const char *c = user ? user->pw_name : ""; *c; c++)
            hash = (hash ^ (unsigned char)*c) * 16777619u;
        snprintf(derived, sizeof derived, "S-1-5-21-%u-1001", hash % 1000000000u);
        sid = derived;
    }
    snprintf(hive, sizeof hive, "HKEY_USERS\\%s\\", sid);
    return hive;
}
