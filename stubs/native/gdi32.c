/* Stand-in for the gdi32.dll entry points the code calls: regions are lists of
 * rectangles (CreateRectRgn, CombineRgn with RGN_DIFF, GetRegionData for user32's
 * SetWindowRgn, DeleteObject), and GetDeviceCaps tells the X screen's size
 * (common.c: screen_size) and 96 dpi. */
#include "common.h"
#include <stdint.h>
#include <stddef.h>
#include <stdlib.h>
#include <string.h>

int GetDeviceCaps(int hdc, int index)
{
    int scr_w, scr_h;
    screen_size(&scr_w, &scr_h);
    switch (index)
    {
    case 8: /* HORZRES */
        return scr_w;
    case 10: /* VERTRES */
        return scr_h;
    case 12: /* BITSPIXEL */
        return 32;
    case 88: /* LOGPIXELSX */
    case 90: /* LOGPIXELSY */
        return 96;
    }
    return 0;
}

/* A region: n rectangles {left, top, right, bottom}, none overlapping. Handles are
 * never reused, so a handle already deleted (or given to SetWindowRgn) is refused. */
typedef struct rgn
{
    struct rgn *next;
    intptr_t h;
    int n;
    int32_t *r;
} rgn;
static rgn *rgns;
static intptr_t next_rgn = 0x3000;

static rgn *find(void *h)
{
    rgn *g = rgns;
    while (g && g->h != (intptr_t)h)
        g = g->next;
    return g;
}

void *CreateRectRgn(int l, int t, int r, int b)
{
    rgn *g = calloc(1, sizeof(rgn));
    int32_t v[4] = { l < r ? l : r, t < b ? t : b, l < r ? r : l, t < b ? b : t };
    g->r = malloc(sizeof(v));
    if (v[0] < v[2] && v[1] < v[3])
    {
        memcpy(g->r, v, sizeof(v));
        g->n = 1;
    }
    g->h = next_rgn++;
    g->next = rgns;
    rgns = g;
    return (void *)g->h;
}

/* Appends rectangle {l, t, r, b} when it isn't empty. */
static void add(int32_t *out, int *n, int l, int t, int r, int b)
{
    if (l < r && t < b)
    {
        int32_t *o = out + 4 * (*n)++;
        o[0] = l, o[1] = t, o[2] = r, o[3] = b;
    }
}

/* RGN_DIFF (4) is the mode the code uses: each of a's rectangles minus each of b's,
 * a cut leaving up to 4 strips (above, below, left and right of the cut). */
int CombineRgn(void *dst, void *a, void *b, int mode)
{
    rgn *gd = find(dst), *ga = find(a), *gb = find(b);
    if (!gd || !ga || !gb || mode != 4)
        return 0; /* ERROR */
    int n = ga->n;
    int32_t *cur = malloc(16 * (n + 1));
    memcpy(cur, ga->r, 16 * n);
    for (int j = 0; j < gb->n; j++)
    {
        const int32_t *c = gb->r + 4 * j;
        int32_t *out = malloc(16 * (4 * n + 1));
        int m = 0;
        for (int i = 0; i < n; i++)
        {
            const int32_t *p = cur + 4 * i;
            if (c[0] >= p[2] || c[2] <= p[0] || c[1] >= p[3] || c[3] <= p[1])
            {
                add(out, &m, p[0], p[1], p[2], p[3]);
                continue;
            }
            int t = c[1] > p[1] ? c[1] : p[1], bt = c[3] < p[3] ? c[3] : p[3];
            add(out, &m, p[0], p[1], p[2], t);
            add(out, &m, p[0], bt, p[2], p[3]);
            add(out, &m, p[0], t, c[0], bt);
            add(out, &m, c[2], t, p[2], bt);
        }
        free(cur);
        cur = out;
        n = m;
    }
    free(gd->r);
    gd->r = cur;
    gd->n = n;
    return n == 0 ? 1 : n == 1 ? 2 : 3; /* NULLREGION, SIMPLEREGION, COMPLEXREGION */
}

/* RGNDATA: the header (dwSize 32, iType RDH_RECTANGLES, nCount, nRgnSize, rcBound),
 * then the rectangles. Returns the size needed when buf is NULL, else the size written
 * (0 when the handle is unknown or size is too small). */
uint32_t GetRegionData(void *h, uint32_t size, uint8_t *buf)
{
    rgn *g = find(h);
    uint32_t need = g ? 32 + 16 * g->n : 0;
    if (!g || !buf)
        return need;
    if (size < need)
        return 0;
    int32_t hd[8] = { 32, 1, g->n, 16 * g->n, 0, 0, 0, 0 };
    for (int i = 0; i < g->n; i++)
    {
        const int32_t *p = g->r + 4 * i;
        for (int k = 0; k < 4; k++)
            if (i == 0 || (k < 2 ? p[k] < hd[4 + k] : p[k] > hd[4 + k]))
                hd[4 + k] = p[k];
    }
    memcpy(buf, hd, 32);
    memcpy(buf + 32, g->r, 16 * g->n);
    return need;
}

int DeleteObject(void *h)
{
    rgn **pp = &rgns;
    while (*pp && (*pp)->h != (intptr_t)h)
        pp = &(*pp)->next;
    if (!*pp)
        return 0;
    rgn *g = *pp;
    *pp = g->next;
    free(g->r);
    free(g);
    return 1;
}
