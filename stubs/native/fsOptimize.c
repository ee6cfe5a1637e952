/* Stand-in for fsOptimize.dll, the project renderer: fs2mp4 renders a project's
 * timeline (the media files its .fsp lists, the camera video inset at the area
 * SetVideoAreaInMp4 gives) into an mp4 with a key frame at each of its index
 * positions (so the chapters fall on key frames), fs2wav a span of it into a
 * wav, each by handing on to Debian's ffmpeg in the background; the status calls
 * report the timeline position reached and -1 once done; the stop calls end it. */
#include "common.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static job mp4job, wavjob;
static args mp4args, wavargs;
static int mp4end, wavbegin, wavend;
static int vid_w, vid_h, vid_top, vid_left, custom_kbps, force_kbps;

void SetLanguageInFsOptimize(const wchar16 *lang)
{
    /* Messages of the renderer: it shows none. */
}

void SetVideoAreaInMp4(int w, int h, int top, int left)
{
    vid_w = w;
    vid_h = h;
    vid_top = top;
    vid_left = left;
}

void SetCustomBitrate(int kbps)
{
    custom_kbps = kbps;
}

void SetForceCustomBitrate(int b)
{
    force_kbps = b;
}

static void *mp4_work(void *p)
{
    mp4job.result = job_ffmpeg(&mp4job, 0, mp4args.v) == 0 ? 0 : -1;
    return NULL;
}

/* The index (chapter) positions of the .fsp before end, rounded up to 100 ms as the
 * project loader does, as ffmpeg's -force_key_frames list in seconds; NULL when none. */
static char *index_times(const char *fsp, int end)
{
    FILE *f = fopen(fsp, "rb");
    char *d = NULL, *t = NULL;
    size_t n = 0;
    if (!f)
        return NULL;
    FILE *m = open_memstream(&d, &n);
    int c;
    while ((c = fgetc(f)) != EOF)
        fputc(c, m);
    fclose(m);
    fclose(f);
    char *p = strstr(d, "<index"), *e = p ? strstr(p, "</index>") : NULL;
    while (p && e && (p = strstr(p, "<pos>")) && p < e)
    {
        int pos = atoi(p += 5);
        if (pos % 100 > 0)
            pos += 100 - pos % 100;
        if (pos > 0 && pos < end)
        {
            char *o = t;
            t = NULL;
            asprintf(&t, "%s%s%.3f", o ? o : "", o ? "," : "", pos / 1000.0);
            free(o);
        }
    }
    free(d);
    return t;
}

/* Returns 1: started, poll getFs2mp4Status. */
int fs2mp4(const wchar16 *wfsp, const wchar16 *wdst, const wchar16 *wffmpeg, int w, int h, int pro,
           int freeTag, int realCursor, int yellowBG, int redBorder, const wchar16 *wbgm, int bgmVol,
           int bgmRepeat, int qpMin, int qpMax, int endTime)
{
    char *fsp = upath(wfsp), *dst = upath(wdst), *bgm = upath(wbgm);
    char *dir = strdup(fsp), *sl = strrchr(dir, '/');
    seg *s;
    int n = fsp_segs_file(fsp, &s), k;
    if (sl)
        *sl = 0;
    job_reap(&mp4job);
    args_free(&mp4args);
    w &= ~1;
    h &= ~1;
    mp4end = segs_end(s, n);
    if (endTime > 0 && endTime < mp4end)
        mp4end = endTime;
    char *graph;
    int area[4] = {vid_w, vid_h, vid_top, vid_left};
    k = timeline_args(&mp4args, s, n, dir, 0, mp4end, w > 0 ? w : 640, h > 0 ? h : 480, area, &graph);
    const char *amap = "[a]";
    if (k > 0 && !empty(bgm) && access(bgm, R_OK) == 0)
    {
        /* The background music under the recorded sound, looped when asked. */
        if (bgmRepeat)
        {
            arg(&mp4args, "-stream_loop");
            arg(&mp4args, "-1");
        }
        arg(&mp4args, "-i");
        arg(&mp4args, bgm);
        char *g = graph;
        graph = NULL;
        asprintf(&graph, "%s;[%d:a]volume=%.2f[bg];[a][bg]amix=inputs=2:duration=first[am]", g, k,
                 bgmVol / 100.0);
        free(g);
        amap = "[am]";
    }
    if (k > 0)
    {
        arg(&mp4args, "-filter_complex");
        arg(&mp4args, graph);
    }
    free(graph);
    arg(&mp4args, "-map");
    arg(&mp4args, "[v]");
    arg(&mp4args, "-map");
    arg(&mp4args, amap);
    arg(&mp4args, "-c:v");
    arg(&mp4args, "libx264");
    arg(&mp4args, "-pix_fmt");
    arg(&mp4args, "yuv420p");
    char *keys = index_times(fsp, mp4end);
    if (keys)
    {
        arg(&mp4args, "-force_key_frames");
        arg(&mp4args, keys);
        free(keys);
    }
    if (force_kbps && custom_kbps > 0)
    {
        arg(&mp4args, "-b:v");
        argf(&mp4args, "%dk", custom_kbps);
    }
    else
    {
        arg(&mp4args, "-crf");
        argf(&mp4args, "%d", qpMax > 0 ? qpMax : 28);
        if (custom_kbps > 0)
        {
            arg(&mp4args, "-maxrate");
            argf(&mp4args, "%dk", custom_kbps);
            arg(&mp4args, "-bufsize");
            argf(&mp4args, "%dk", custom_kbps * 2);
        }
    }
    arg(&mp4args, "-c:a");
    arg(&mp4args, "aac");
    arg(&mp4args, "-movflags");
    arg(&mp4args, "+faststart");
    arg(&mp4args, "-f");
    arg(&mp4args, "mp4");
    arg(&mp4args, dst);
    if (k == 0 || job_start(&mp4job, mp4_work, NULL) != 0)
        mp4job.result = -1;
    segs_free(s, n);
    free(fsp);
    free(dst);
    free(bgm);
    free(dir);
    return 1;
}

int getFs2mp4Status(void)
{
    if (mp4job.running)
    {
        /* Reaching the end is told only once the file is complete. */
        int p = mp4job.pos;
        return p < mp4end ? p : (mp4end > 0 ? mp4end - 1 : 0);
    }
    return mp4job.result == 0 ? -1 : -2;
}

int stopFs2mp4(void)
{
    job_stop(&mp4job);
    return 0;
}

static void *wav_work(void *p)
{
    wavjob.result = job_ffmpeg(&wavjob, wavbegin, wavargs.v) == 0 ? 0 : -1;
    return NULL;
}

/* Renders the sound of [begin, end) of the timeline into a wav. Returns 1: started. */
int fs2wav(const wchar16 *wfsp, const wchar16 *wdst, const wchar16 *wbgm, int bgmVol, int bgmRepeat,
           int begin, int end)
{
    char *fsp = upath(wfsp), *dst = upath(wdst);
    char *dir = strdup(fsp), *sl = strrchr(dir, '/');
    seg *s;
    int n = fsp_segs_file(fsp, &s);
    if (sl)
        *sl = 0;
    job_reap(&wavjob);
    args_free(&wavargs);
    wavbegin = begin;
    wavend = end > 0 ? end : segs_end(s, n);
    char *graph;
    int k = timeline_args(&wavargs, s, n, dir, begin, wavend, 0, 0, NULL, &graph);
    if (k > 0)
    {
        arg(&wavargs, "-filter_complex");
        arg(&wavargs, graph);
    }
    free(graph);
    arg(&wavargs, "-map");
    arg(&wavargs, "[a]");
    arg(&wavargs, "-c:a");
    arg(&wavargs, "pcm_s16le");
    arg(&wavargs, "-f");
    arg(&wavargs, "wav");
    arg(&wavargs, dst);
    if (k == 0 || job_start(&wavjob, wav_work, NULL) != 0)
        wavjob.result = -1;
    segs_free(s, n);
    free(fsp);
    free(dst);
    free(dir);
    return 1;
}

/* The timeline position reached while running; -1 once ended (done, failed or stopped). */
int getFs2wavStatus(void)
{
    if (wavjob.running)
    {
        int p = wavjob.pos < wavbegin ? wavbegin : wavjob.pos;
        return p < wavend ? p : wavend - 1;
    }
    return -1;
}

int stopFs2wav(void)
{
    job_stop(&wavjob);
    return 0;
}
