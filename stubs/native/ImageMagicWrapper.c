/* Stand-in for ImageMagicWrapper.dll: ThumbCreate2 makes a JPEG thumbnail of a media
 * file at each time (ms) of a list, <dir>/<time>.jpg beside the media, by handing on to
 * Debian's ffmpeg in the background; ThumbTime tells the time reached, -1 once done. */
#include "common.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

static job tj;
static char *t_media, *t_dir;
static int *t_pos, t_n, t_w, t_h;

static void *thumb_work(void *p)
{
    for (int i = 0; i < t_n && !tj.stop; i++)
    {
        args a = {0};
        arg(&a, "-ss");
        argf(&a, "%.3f", t_pos[i] / 1000.0);
        arg(&a, "-i");
        arg(&a, t_media);
        arg(&a, "-frames:v");
        arg(&a, "1");
        arg(&a, "-vf");
        argf(&a, "scale=%d:%d", t_w, t_h);
        argf(&a, "%s/%d.jpg", t_dir, t_pos[i]);
        job_ffmpeg(&tj, 0, a.v);
        args_free(&a);
        tj.pos = t_pos[i];
    }
    return NULL;
}

/* Strings are Ansi (UTF-8 here). dir is relative to the media's folder. */
int ThumbCreate2(const char *media, const char *list, const char *dir, int w, int h)
{
    job_reap(&tj);
    free(t_media);
    free(t_dir);
    free(t_pos);
    t_pos = NULL;
    t_n = 0;
    t_w = w;
    t_h = h;
    t_media = apath(media);
    char *l = apath(list), *d = apath(dir);
    if (d && d[0] != '/' && t_media && strrchr(t_media, '/'))
    {
        int k = (int)(strrchr(t_media, '/') - t_media);
        if (asprintf(&t_dir, "%.*s/%s", k, t_media, d) < 0)
            t_dir = NULL;
    }
    else
        t_dir = d ? strdup(d) : NULL;
    FILE *f = l ? fopen(l, "r") : NULL;
    char line[64];
    while (f && fgets(line, sizeof line, f))
    {
        char *p = line + strcspn(line, "-0123456789");
        if (!*p)
            continue;
        t_pos = realloc(t_pos, sizeof(int) * (t_n + 1));
        t_pos[t_n++] = atoi(p);
    }
    if (f)
        fclose(f);
    free(l);
    free(d);
    if (!t_dir || !t_media)
        return -1;
    mkdir(t_dir, 0777);
    return job_start(&tj, thumb_work, NULL);
}

int ThumbTime(void)
{
    return tj.running ? tj.pos : -1;
}
