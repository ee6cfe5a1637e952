/* Stand-in for FmtConvert.dll, which converts a project container (.ecmx) to the
 * older formats, in the background: E10DowngradeE9 writes a .ecm holding the project's
 * media (the stand-in's media need no re-encoding: they are copied), E10DowngradeE7
 * renders the project's timeline into one media file by handing on to Debian's ffmpeg.
 * GetConvertTime tells the timeline position reached, -1 once done, -0x100 when the
 * media exceed the old formats' 2 GB. SetExtendDataInProject_v9 stores the extended
 * data into the .ecm as SetExtendDataInProject does into a .ecmx. */
#include "common.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define SIZE_ERROR (-0x100)
#define LIMIT 0x7FFFFFFFL

static job cj;
static char *c_src, *c_dst;
static int c_len;

static void *e9_work(void *p)
{
    cont in, out = {0};
    long total = 0;
    cj.result = -1;
    if (cont_load(c_src, &in) != 0)
        return NULL;
    for (int i = 0; i < in.n; i++)
        if (cont_is_media(in.e[i].name))
            total += in.e[i].size;
    if (total > LIMIT)
        cj.result = SIZE_ERROR;
    else
    {
        long done = 0;
        for (int i = 0; i < in.n && !cj.stop; i++)
        {
            if (!cont_is_media(in.e[i].name))
                continue;
            char *d = malloc(in.e[i].size ? in.e[i].size : 1);
            memcpy(d, in.e[i].data, in.e[i].size);
            cont_put(&out, in.e[i].name, d, in.e[i].size);
            done += in.e[i].size;
            cj.pos = total ? (int)((double)done / total * c_len) : c_len;
        }
        if (!cj.stop && cont_save(c_dst, &out) == 0)
            cj.result = 0;
    }
    cont_free(&in);
    cont_free(&out);
    return NULL;
}

static void *e7_work(void *p)
{
    cont in;
    seg *s;
    char dir[] = "/tmp/fmtcvt_XXXXXX";
    cj.result = -1;
    if (cont_load(c_src, &in) != 0)
        return NULL;
    int n = cont_segs(&in, &s);
    long total = 0;
    for (int i = 0; i < in.n; i++)
        if (cont_is_media(in.e[i].name))
            total += in.e[i].size;
    if (total > LIMIT)
        cj.result = SIZE_ERROR;
    else if (n > 0 && mkdtemp(dir))
    {
        /* The media, as files, for ffmpeg. */
        cont_media_to(&in, dir);
        int w = 640, h = 480;
        for (int i = 0; i < n; i++)
        {
            char *f;
            if (!empty(s[i].fs) && asprintf(&f, "%s/%s", dir, s[i].fs) >= 0)
            {
                int ok = media_dim(f, &w, &h) == 0;
                free(f);
                if (ok)
                    break;
            }
        }
        args a = {0};
        char *graph;
        if (timeline_args(&a, s, n, dir, 0, segs_end(s, n), w & ~1, h & ~1, NULL, &graph) > 0)
        {
            arg(&a, "-filter_complex");
            arg(&a, graph);
            free(graph);
            const char *tail[] = {"-map", "[v]", "-map", "[a]", "-c:v", "libx264", "-pix_fmt",
                                  "yuv420p", "-c:a", "aac", "-f", "mp4", NULL};
            for (int i = 0; tail[i]; i++)
                arg(&a, tail[i]);
            arg(&a, c_dst);
            if (job_ffmpeg(&cj, 0, a.v) == 0)
                cj.result = 0;
        }
        args_free(&a);
        char *rm[] = {"rm", "-rf", dir, NULL};
        run_wait(rm, NULL, 0);
    }
    segs_free(s, n);
    cont_free(&in);
    return NULL;
}

static int start(const wchar16 *src, const wchar16 *dst, void *(*work)(void *))
{
    job_reap(&cj);
    free(c_src);
    free(c_dst);
    c_src = upath(src);
    c_dst = upath(dst);
    c_len = (c_src && c_dst) ? length_ms(c_src) : 0;
    if (!c_src || !c_dst || job_start(&cj, work, NULL) != 0)
    {
        cj.result = -1;
        return -1;
    }
    return 0;
}

int E10DowngradeE9(const wchar16 *src, const wchar16 *dst)
{
    return start(src, dst, e9_work);
}

int E10DowngradeE7(const wchar16 *src, const wchar16 *dst)
{
    return start(src, dst, e7_work);
}

int GetConvertTime(void)
{
    if (cj.running)
        return cj.pos < c_len ? cj.pos : (c_len > 0 ? c_len - 1 : 0);
    return cj.result == SIZE_ERROR ? SIZE_ERROR : -1;
}

int StopConvert(void)
{
    job_stop(&cj);
    return 0;
}

int SetExtendDataInProject_v9(const wchar16 *proj, const wchar16 *fsp, const wchar16 *csr,
                              const wchar16 *photo, const wchar16 *inte, const wchar16 *bgm,
                              const wchar16 *images)
{
    char *p[7] = {upath(proj), upath(fsp), upath(csr), upath(photo), upath(inte), upath(bgm),
                  upath(images)};
    int r = cont_set_extend(p[0], p[1], p[2], p[3], p[4], p[5], p[6]);
    for (int i = 0; i < 7; i++)
        free(p[i]);
    return r;
}
