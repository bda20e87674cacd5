/* Stand-in for shell32.dll's ShellExecuteW (callers: the gaming plug-ins' ProcessMgr): it opens nothing; it
   appends "verb<TAB>file<TAB>parameters" to the file that SHELL_EXECUTE_LOG names, else to standard error (the
   record of what it was asked to open), and answers as the shell does on success (a value above 32). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

static void put(FILE *out, const uint16_t *text)
{
    for (; text && *text; text++)
        fputc(*text < 128 ? (int)*text : '?', out);
}

intptr_t ShellExecuteW(void *hwnd, const uint16_t *verb, const uint16_t *file, const uint16_t *parameters,
                       const uint16_t *directory, int show)
{
    const char *log = getenv("SHELL_EXECUTE_LOG");
    FILE *out = log ? fopen(log, "a") : stderr;
    if (!out)
        return 2; /* ERROR_FILE_NOT_FOUND */
    put(out, verb); fputc('\t', out); put(out, file); fputc('\t', out); put(out, parameters); fputc('\n', out);
    if (out != stderr)
        fclose(out);
    return 42;
}
