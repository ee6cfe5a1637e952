/* Stand-in for fsLib_v10.dll: the microphone's mixer lines, file facts (format
 * version, length), the on-screen canvas and whiteboard of a recording, playing back a
 * test recording (no speaker here: it plays by the clock for the length of the file),
 * and the crash-dump upload (no server: it finishes at once, noted in stubs.log). */
#include "common.h"
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

static int mixer[2];
static int canvas, whiteboard, drawing;

int MixerGet(int n)
{
    return (n >= 0 && n < 2) ? mixer[n] : 0;
}

int MixerSet(int n, int v)
{
    if (n < 0 || n >= 2)
        return 0;
    mixer[n] = v;
    return 1;
}

/* The format version of a media file, from its tag (common.h; major version in the high
 * byte): 0 when it carries none, -1 when the file can't be opened. */
int GetFileFormatVersion(const wchar16 *wpath)
{
    char *p = upath(wpath);
    int ver = 0, ect, r = media_tag(p, &ver, &ect);
    free(p);
    return r < 0 ? -1 : (r == 0 ? ver : 0);
}

int GetLength(const wchar16 *wpath)
{
    char *p = upath(wpath);
    int r = empty(p) ? 0 : length_ms(p);
    free(p);
    return r;
}

int CreateCanvas(void)
{
    canvas = 1;
    return 0;
}

int DeleteCanvas(void)
{
    canvas = 0;
    return 0;
}

int CanvasEnabled(void)
{
    return canvas;
}

int CreateWhiteboard(void)
{
    whiteboard = 1;
    return 0;
}

int DeleteWhiteboard(void)
{
    whiteboard = 0;
    return 0;
}

int WhiteboardEnabled(void)
{
    return whiteboard;
}

int StartDraw(void)
{
    drawing = 1;
    return 0;
}

int EndDraw(void)
{
    drawing = 0;
    return 0;
}

/* ---- test audio: 16 kHz mono 16-bit raw, as the recorder's test recording writes ---- */
static long play_len_ms = -1;
static struct timespec play_t0;

void PlayTestAudio(const wchar16 *wfile)
{
    char *p = upath(wfile);
    struct stat st;
    play_len_ms = (p && stat(p, &st) == 0) ? (long)(st.st_size / 32) : -1;
    clock_gettime(CLOCK_MONOTONIC, &play_t0);
    free(p);
}

int StopTestAudio(void)
{
    play_len_ms = -1;
    return 1;
}

/* The playing position in ms; -1 once the end is reached or when stopped. */
int GetPlayTestTime(void)
{
    struct timespec t;
    if (play_len_ms < 0)
        return -1;
    clock_gettime(CLOCK_MONOTONIC, &t);
    long ms = (t.tv_sec - play_t0.tv_sec) * 1000 + (t.tv_nsec - play_t0.tv_nsec) / 1000000;
    if (ms >= play_len_ms)
    {
        play_len_ms = -1;
        return -1;
    }
    return (int)ms;
}

/* Unfinished until UploadDumpFile has run. */
static int upload_done;

void UploadDumpFile(const wchar16 *dump, const wchar16 *sn, const wchar16 *user,
                    const wchar16 *email, const wchar16 *phone, const wchar16 *ver)
{
    /* There is no crash-report server to reach: the upload ends at once. Like the stand-in
     * programs (stubs/bin) it records its arguments, one line in stubs.log beside it (or
     * $PCSTUB_LOG). */
    const wchar16 *a[6] = { dump, sn, user, email, phone, ver };
    char path[4096];
    Dl_info me;
    const char *log = getenv("PCSTUB_LOG");
    if (empty(log) && dladdr((void *)UploadDumpFile, &me) && me.dli_fname && strrchr(me.dli_fname, '/'))
    {
        snprintf(path, sizeof(path), "%.*s/stubs.log",
                 (int)(strrchr(me.dli_fname, '/') - me.dli_fname), me.dli_fname);
        log = path;
    }
    FILE *f = empty(log) ? NULL : fopen(log, "a");
    if (f)
    {
        fputs("UploadDumpFile", f);
        for (int i = 0; i < 6; i++)
        {
            char *s = u16to8(a[i]);
            fprintf(f, " \"%s\"", s ? s : "");
            free(s);
        }
        fputc('\n', f);
        fclose(f);
    }
    upload_done = 1;
}

int IsUploadDumpFileFinish(void)
{
    return upload_done;
}
