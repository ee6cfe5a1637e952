/* Stand-in for fsLib.dll: the project container (.ecmx, format in common.h), which
 * really stores the project file, its pictures, index, music, images and media and
 * gives them back; the free tag of a project; the encryption state of a media file
 * (from the tag the stand-in's media end in). */
#include "common.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* A container with no entries; >= 0 done. */
int GenerateEmptyProject(const wchar16 *wproj)
{
    char *p = upath(wproj);
    cont c = {0};
    int r = empty(p) ? -1 : cont_save(p, &c);
    free(p);
    return r;
}

/* 1 = a container with no media, 0 = one with media, -1 = not a container. */
int IsEmptyProject(const wchar16 *wproj)
{
    char *p = upath(wproj);
    cont c;
    int r = -1;
    if (!empty(p) && cont_load(p, &c) == 0)
    {
        r = 1;
        for (int i = 0; i < c.n; i++)
            if (cont_is_media(c.e[i].name))
                r = 0;
        cont_free(&c);
    }
    free(p);
    return r;
}

typedef int (*extend_fn)(const char *, const char *, const char *, const char *, const char *,
                         const char *, const char *);

static int extend(extend_fn fn, const wchar16 *proj, const wchar16 *fsp, const wchar16 *csr,
                  const wchar16 *photo, const wchar16 *inte, const wchar16 *bgm,
                  const wchar16 *images)
{
    char *p[7] = {upath(proj), upath(fsp), upath(csr), upath(photo), upath(inte), upath(bgm),
                  upath(images)};
    int r = fn(p[0], p[1], p[2], p[3], p[4], p[5], p[6]);
    for (int i = 0; i < 7; i++)
        free(p[i]);
    return r;
}

int GetExtendDataFromProject(const wchar16 *proj, const wchar16 *fsp, const wchar16 *csr,
                             const wchar16 *photo, const wchar16 *inte, const wchar16 *bgm,
                             const wchar16 *images)
{
    return extend(cont_get_extend, proj, fsp, csr, photo, inte, bgm, images);
}

int SetExtendDataInProject(const wchar16 *proj, const wchar16 *fsp, const wchar16 *csr,
                           const wchar16 *photo, const wchar16 *inte, const wchar16 *bgm,
                           const wchar16 *images)
{
    return extend(cont_set_extend, proj, fsp, csr, photo, inte, bgm, images);
}

/* 1 when the project file's root carries the free tag (Attribute bit 0x1, as
 * ProjectFsp.GetFreeTag reads it), 0 when not, -1 when not a container. */
int GetFreeTag(const wchar16 *wproj)
{
    char *p = upath(wproj);
    cont c;
    int r = -1;
    if (!empty(p) && cont_load(p, &c) == 0)
    {
        centry *e = cont_find(&c, "fsp");
        r = 0;
        if (e)
        {
            char *x = strndup(e->data, e->size), *root = strstr(x, "<powercam");
            char *a = root ? strstr(root, "Attribute=\"") : NULL, *end = root ? strchr(root, '>') : NULL;
            if (a && end && a < end)
                r = (atoi(a + 11) & 1) ? 1 : 0;
            free(x);
        }
        cont_free(&c);
    }
    free(p);
    return r;
}

/* The encryption state of a media file, from its tag (common.h): 1 = to be reset with
 * fsECT.exe, 0 = not encrypted (also a file with no tag), -1 = the file can't be opened. */
int GetECTState(const wchar16 *wpath)
{
    char *p = upath(wpath);
    int ver, ect = 0, r = media_tag(p, &ver, &ect);
    free(p);
    return r < 0 ? -1 : (r == 0 ? ect : 0);
}
