/* Stands in for the Windows functions that as_bootstrapper.Ui and WiX's Command call through
 * P/Invoke (shell32 CommandLineToArgvW, kernel32 LocalFree). Built into libshell32.so and
 * libkernel32.so, where Mono finds "shell32.dll" and "kernel32.dll". */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t WCHAR;

static int is_space(WCHAR c)
{
    return c == ' ' || c == '\t' || c == '\n' || c == '\r';
}

/* Splits the command line into arguments, or counts them when argv is NULL. White space
 * separates arguments and double quotes group them; the quotes themselves are dropped.
 * Returns the number of characters written, each argument's NUL included. */
static size_t split(const WCHAR *line, int *argc, WCHAR **argv, WCHAR *out)
{
    size_t chars = 0;
    *argc = 0;
    while (*line) {
        int quoted = 0;
        while (is_space(*line))
            line++;
        if (!*line)
            break;
        if (argv)
            argv[*argc] = out + chars;
        for (; *line && (quoted || !is_space(*line)); line++) {
            if (*line == '"')
                quoted = !quoted;
            else if (out)
                out[chars++] = *line;
            else
                chars++;
        }
        if (out)
            out[chars] = 0;
        chars++;
        (*argc)++;
    }
    return chars;
}

/* One allocation holds the pointer array and the strings, so LocalFree frees it all. */
WCHAR **CommandLineToArgvW(const WCHAR *lpCmdLine, int *pNumArgs)
{
    int argc;
    size_t chars = split(lpCmdLine, &argc, NULL, NULL);
    WCHAR **argv = malloc((argc + 1) * sizeof(WCHAR *) + chars * sizeof(WCHAR));
    if (!argv)
        return NULL;
    split(lpCmdLine, &argc, argv, (WCHAR *)(argv + argc + 1));
    argv[argc] = NULL;
    *pNumArgs = argc;
    return argv;
}

void *LocalFree(void *hMem)
{
    free(hMem);
    return NULL;
}
