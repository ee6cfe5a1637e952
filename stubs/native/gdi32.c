/* Stand-in for the gdi32.dll entry points the code calls: regions are handles with
 * no window manager behind them, and GetDeviceCaps tells the X screen's size
 * (common.c: screen_size) and 96 dpi. */
#include "common.h"
#include <stdint.h>
#include <stddef.h>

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

static intptr_t next_rgn = 0x3000;

void *CreateRectRgn(int l, int t, int r, int b)
{
    return (void *)(next_rgn++);
}

int CombineRgn(void *dst, void *a, void *b, int mode)
{
    return dst ? 3 : 0; /* COMPLEXREGION */
}

int DeleteObject(void *h)
{
    return h != NULL;
}
