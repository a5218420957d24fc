/* Stands in for the Windows functions that as_bootstrapper.Ui and WiX's Command call through
 * P/Invoke (shell32 CommandLineToArgvW; kernel32 LocalFree, CreateToolhelp32Snapshot,
 * Process32First, Process32Next, CloseHandle). Built into libshell32.so and libkernel32.so, where Mono finds
 * "shell32.dll" and "kernel32.dll". */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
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

/* The entry as ProcessExtensions declares it: the caller sets dwSize, szExeFile is ANSI. */
typedef struct {
    uint32_t dwSize;
    uint32_t cntUsage;
    uint32_t th32ProcessID;
    uintptr_t th32DefaultHeapID;
    uint32_t th32ModuleID;
    uint32_t cntThreads;
    uint32_t th32ParentProcessID;
    int32_t pcPriClassBase;
    uint32_t dwFlags;
    char szExeFile[260];
} PROCESSENTRY32;

typedef struct {
    uint32_t pid;
    uint32_t ppid;
    char name[260];
} process;

typedef struct {
    size_t count;
    size_t next;
    process *processes;
} snapshot;

/* Reads pid, name and parent pid from /proc/<pid>/stat: "pid (name) state ppid ...". */
static int read_process(const char *pid, process *p)
{
    char path[64], line[512];
    char *open, *close;
    FILE *f;
    snprintf(path, sizeof path, "/proc/%s/stat", pid);
    if (!(f = fopen(path, "r")))
        return 0;
    if (!fgets(line, sizeof line, f)) {
        fclose(f);
        return 0;
    }
    fclose(f);
    open = strchr(line, '(');
    close = strrchr(line, ')');
    if (!open || !close || close < open || sscanf(close + 1, " %*c %u", &p->ppid) != 1)
        return 0;
    p->pid = (uint32_t)strtoul(line, NULL, 10);
    *close = 0;
    snprintf(p->name, sizeof p->name, "%s", open + 1);
    return 1;
}

/* Takes a snapshot of every process now; only TH32CS_SNAPPROCESS is served. */
void *CreateToolhelp32Snapshot(uint32_t dwFlags, uint32_t th32ProcessID)
{
    DIR *proc = opendir("/proc");
    struct dirent *entry;
    snapshot *s;
    if (!proc)
        return NULL;
    s = calloc(1, sizeof *s);
    while (s && (entry = readdir(proc))) {
        process p;
        if (!isdigit((unsigned char)entry->d_name[0]) || !read_process(entry->d_name, &p))
            continue;
        process *grown = realloc(s->processes, (s->count + 1) * sizeof p);
        if (!grown)
            break;
        s->processes = grown;
        s->processes[s->count++] = p;
    }
    closedir(proc);
    return s;
}

static int fill(snapshot *s, PROCESSENTRY32 *entry)
{
    process *p;
    if (!s || s->next >= s->count)
        return 0;
    p = &s->processes[s->next++];
    entry->cntUsage = 0;
    entry->th32ProcessID = p->pid;
    entry->th32DefaultHeapID = 0;
    entry->th32ModuleID = 0;
    entry->cntThreads = 0;
    entry->th32ParentProcessID = p->ppid;
    entry->pcPriClassBase = 0;
    entry->dwFlags = 0;
    snprintf(entry->szExeFile, sizeof entry->szExeFile, "%s", p->name);
    return 1;
}

int Process32First(void *hSnapshot, PROCESSENTRY32 *lppe)
{
    if (hSnapshot)
        ((snapshot *)hSnapshot)->next = 0;
    return fill(hSnapshot, lppe);
}

int Process32Next(void *hSnapshot, PROCESSENTRY32 *lppe)
{
    return fill(hSnapshot, lppe);
}

/* Only snapshots are handed out here, so every handle is one. */
int CloseHandle(void *hObject)
{
    snapshot *s = hObject;
    if (!s)
        return 0;
    free(s->processes);
    free(s);
    return 1;
}
