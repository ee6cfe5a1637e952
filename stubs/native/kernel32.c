/* Stand-in for the kernel32.dll entry points the code calls (LoadLibrary,
 * CreateProcess, GetExitCodeProcess, TerminateProcess, CloseHandle,
 * SetThreadExecutionState). CreateProcess really starts the program: the Windows
 * command line is split by the Windows rules, the program path's '\' become '/',
 * and a .NET program (an "MZ" file) is run through mono. */
#include "common.h"
#include <errno.h>
#include <signal.h>
#include <spawn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

extern char **environ;

#define STILL_ACTIVE 259
#define MAXPROC 64
#define HPROC 0x1000
#define HTHREAD 0x2000

typedef struct
{
    int32_t cb;
} STARTUPINFO;

typedef struct
{
    void *hProcess;
    void *hThread;
    uint32_t dwProcessId;
    uint32_t dwThreadId;
} PROCESS_INFORMATION;

static struct
{
    pid_t pid;
    int done;
    uint32_t code;
} procs[MAXPROC];

void *LoadLibrary(const char *name)
{
    /* A module handle for the hook calls; the stand-in user32 needs no loading. */
    return empty(name) ? NULL : (void *)(intptr_t)0x10000;
}

/* Splits a Windows command line (CommandLineToArgvW rules). */
static int split_cmdline(const char *s, char **argv, int max)
{
    int n = 0;
    const char *p = s;
    while (*p && n < max - 1)
    {
        while (*p == ' ' || *p == '\t')
            p++;
        if (!*p)
            break;
        char *a = malloc(strlen(p) + 1), *o = a;
        int inq = 0;
        if (n == 0)
        {
            /* The program name: quoted up to the next quote, no escapes. */
            if (*p == '"')
            {
                p++;
                while (*p && *p != '"')
                    *o++ = *p++;
                if (*p)
                    p++;
            }
            else
                while (*p && *p != ' ' && *p != '\t')
                    *o++ = *p++;
        }
        else
        {
            while (*p && (inq || (*p != ' ' && *p != '\t')))
            {
                if (*p == '\\')
                {
                    int k = 0;
                    while (p[k] == '\\')
                        k++;
                    if (p[k] == '"')
                    {
                        for (int i = 0; i < k / 2; i++)
                            *o++ = '\\';
                        p += k;
                        if (k % 2)
                            *o++ = *p++;
                    }
                    else
                    {
                        for (int i = 0; i < k; i++)
                            *o++ = '\\';
                        p += k;
                    }
                }
                else if (*p == '"')
                {
                    if (inq && p[1] == '"')
                    {
                        *o++ = '"';
                        p += 2;
                    }
                    else
                    {
                        inq = !inq;
                        p++;
                    }
                }
                else
                    *o++ = *p++;
            }
        }
        *o = 0;
        argv[n++] = a;
    }
    argv[n] = NULL;
    return n;
}

static int is_pe(const char *file)
{
    char mz[2] = {0, 0};
    FILE *f = fopen(file, "rb");
    if (!f)
        return 0;
    size_t r = fread(mz, 1, 2, f);
    fclose(f);
    return r == 2 && mz[0] == 'M' && mz[1] == 'Z';
}

static int slot_of(void *h)
{
    intptr_t v = (intptr_t)h - HPROC;
    return (v >= 0 && v < MAXPROC && procs[v].pid > 0) ? (int)v : -1;
}

/* Declared CharSet.Unicode: Mono binds it to the W name. */
int CreateProcessW(const wchar16 *wapp, const wchar16 *wcmd, void *pa, void *ta, int inherit,
                   uint32_t flags, void *env, const wchar16 *wdir, STARTUPINFO *si,
                   PROCESS_INFORMATION *pi)
{
    char *args[256], *argv[258];
    char *app = u16to8(wapp), *cmd = u16to8(wcmd);
    int n = split_cmdline(cmd ? cmd : "", args, 256), k = 0, ok = 0;
    char *prog = apath(!empty(app) ? app : (n > 0 ? args[0] : NULL));
    memset(pi, 0, sizeof *pi);
    if (!empty(prog) && access(prog, F_OK) == 0)
    {
        if (is_pe(prog))
            argv[k++] = "mono";
        argv[k++] = prog;
        for (int i = 1; i < n; i++)
            argv[k++] = args[i];
        argv[k] = NULL;

        int s;
        for (s = 0; s < MAXPROC && procs[s].pid > 0; s++)
            ;
        posix_spawn_file_actions_t fa;
        posix_spawn_file_actions_init(&fa);
        char *cwd = upath(wdir);
        if (!empty(cwd))
            posix_spawn_file_actions_addchdir_np(&fa, cwd);
        pid_t pid;
        if (s < MAXPROC && posix_spawnp(&pid, argv[0], &fa, NULL, argv, environ) == 0)
        {
            procs[s].pid = pid;
            procs[s].done = 0;
            procs[s].code = STILL_ACTIVE;
            pi->hProcess = (void *)(intptr_t)(HPROC + s);
            pi->hThread = (void *)(intptr_t)(HTHREAD + s);
            pi->dwProcessId = (uint32_t)pid;
            pi->dwThreadId = (uint32_t)pid;
            ok = 1;
        }
        posix_spawn_file_actions_destroy(&fa);
        free(cwd);
    }
    for (int i = 0; i < n; i++)
        free(args[i]);
    free(prog);
    free(app);
    free(cmd);
    return ok;
}

int GetExitCodeProcess(void *h, uint32_t *code)
{
    int s = slot_of(h), st;
    if (s < 0)
        return 0;
    if (!procs[s].done)
    {
        pid_t r = waitpid(procs[s].pid, &st, WNOHANG);
        if (r == procs[s].pid)
        {
            procs[s].done = 1;
            if (procs[s].code == STILL_ACTIVE)
                procs[s].code = WIFEXITED(st) ? (uint32_t)WEXITSTATUS(st) : 1;
        }
        else if (r < 0 && errno == ECHILD)
        {
            /* Reaped elsewhere: it has ended, its status is gone. */
            procs[s].done = 1;
            if (procs[s].code == STILL_ACTIVE)
                procs[s].code = 0;
        }
    }
    *code = procs[s].done ? procs[s].code : STILL_ACTIVE;
    return 1;
}

int TerminateProcess(void *h, uint32_t code)
{
    int s = slot_of(h);
    if (s < 0 || procs[s].done)
        return 0;
    if (kill(procs[s].pid, SIGKILL) != 0)
        return 0;
    procs[s].code = code;
    return 1;
}

int CloseHandle(void *h)
{
    intptr_t v = (intptr_t)h;
    if (v >= HTHREAD && v < HTHREAD + MAXPROC)
        return 1;
    int s = slot_of(h), st;
    if (s < 0)
        return 0;
    if (!procs[s].done)
        waitpid(procs[s].pid, &st, WNOHANG);
    procs[s].pid = 0;
    return 1;
}

static uint32_t exec_state;

uint32_t SetThreadExecutionState(uint32_t flags)
{
    /* No power manager here: the state is only remembered. */
    uint32_t old = exec_state;
    exec_state = flags;
    return old ? old : 0x80000000u;
}
