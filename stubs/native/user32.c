/* Stand-in for the user32.dll entry points the code calls. There is no Windows
 * window manager here: window styles, positions and messages are plain no-ops, EnumWindows
 * finds no windows (FindWindow searches the X server's), and the system menu is
 * absent. SetWindowRgn makes the region (gdi32's rectangles) the X window's shape.
 * The keyboard hook keeps its procedures; keybd_event (how a host synthesizes a
 * keystroke) passes the key through them as Windows does.
 * The display has one mode, the X screen's size. */
#include "common.h"
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dlfcn.h>

typedef int (*HOOKPROC)(int code, int wParam, int lParam);
#define MAXHOOK 8
static HOOKPROC hooks[MAXHOOK];

void *SetWindowsHookEx(int idHook, HOOKPROC proc, void *hInst, uint32_t threadId)
{
    for (int i = 0; i < MAXHOOK; i++)
    {
        if (!hooks[i])
        {
            hooks[i] = proc;
            return (void *)(intptr_t)(0x100 + i);
        }
    }
    return NULL;
}

int UnhookWindowsHookEx(void *h)
{
    intptr_t i = (intptr_t)h - 0x100;
    if (i < 0 || i >= MAXHOOK || !hooks[i])
        return 0;
    hooks[i] = NULL;
    return 1;
}

int CallNextHookEx(void *h, int code, int wParam, int lParam)
{
    return 0;
}

void keybd_event(uint8_t vk, uint8_t scan, uint32_t flags, uintptr_t extra)
{
    /* lParam: repeat 1, scan code, and for a release (KEYEVENTF_KEYUP) the previous-state
     * and transition bits. A procedure returning nonzero swallows the key. */
    int up = (flags & 2) != 0;
    uint32_t lp = 1u | ((uint32_t)scan << 16) | (up ? 0xC0000000u : 0);
    for (int i = 0; i < MAXHOOK; i++)
        if (hooks[i] && hooks[i](0, vk, (int)lp) != 0)
            break;
}

uint32_t GetWindowThreadProcessId(void *hWnd, uint32_t *pid)
{
    if (pid)
        *pid = 0;
    return 0;
}

/* FindWindow looks among the X server's top-level windows (the root's children, top of the
 * stack first, and their children, which is where a window manager's frame puts them) for
 * one whose WM_CLASS class and WM_NAME are those asked for (NULL: any), and returns its X
 * window; NULL when there is none or no display. */
typedef struct { char *res_name, *res_class; } xclasshint;
static void *dpyFind;
static int (*xtree)(void *, unsigned long, unsigned long *, unsigned long *, unsigned long **, unsigned *);
static int (*xclass)(void *, unsigned long, xclasshint *), (*xname)(void *, unsigned long, char **), (*xfree2)(void *);

static int window_is(unsigned long w, const char *cls, const char *name)
{
    xclasshint ch = { NULL, NULL };
    char *title = NULL;
    int ok = 1;
    if (cls)
    {
        ok = xclass(dpyFind, w, &ch) && ch.res_class && strcmp(ch.res_class, cls) == 0;
        if (ch.res_name)
            xfree2(ch.res_name);
        if (ch.res_class)
            xfree2(ch.res_class);
    }
    if (ok && name)
    {
        ok = xname(dpyFind, w, &title) && title && strcmp(title, name) == 0;
        if (title)
            xfree2(title);
    }
    return ok;
}

void *FindWindow(const wchar16 *lpClassName, const wchar16 *lpWindowName)
{
    static int done;
    static unsigned long (*xroot)(void *);
    if (!done)
    {
        done = 1;
        void *x = dlopen("libX11.so.6", RTLD_LAZY);
        void *(*open)(const char *) = x ? (void *(*)(const char *))dlsym(x, "XOpenDisplay") : NULL;
        xroot = x ? dlsym(x, "XDefaultRootWindow") : NULL;
        xtree = x ? dlsym(x, "XQueryTree") : NULL;
        xclass = x ? dlsym(x, "XGetClassHint") : NULL;
        xname = x ? dlsym(x, "XFetchName") : NULL;
        xfree2 = x ? dlsym(x, "XFree") : NULL;
        dpyFind = (open && xroot && xtree && xclass && xname && xfree2) ? open(NULL) : NULL;
    }
    if (!dpyFind)
        return NULL;
    char *cls = u16to8(lpClassName), *name = u16to8(lpWindowName);
    unsigned long root, parent, *tops = NULL, *kids, found = 0;
    unsigned ntops = 0, nkids;
    xtree(dpyFind, xroot(dpyFind), &root, &parent, &tops, &ntops);
    for (int i = (int)ntops - 1; i >= 0 && !found; i--)
    {
        if (window_is(tops[i], cls, name))
        {
            found = tops[i];
            break;
        }
        kids = NULL;
        if (xtree(dpyFind, tops[i], &root, &parent, &kids, &nkids))
            for (int k = (int)nkids - 1; k >= 0 && !found; k--)
                if (window_is(kids[k], cls, name))
                    found = kids[k];
        if (kids)
            xfree2(kids);
    }
    if (tops)
        xfree2(tops);
    free(cls);
    free(name);
    return (void *)(uintptr_t)found;
}

typedef int (*ENUMPROC)(void *hWnd, int lParam);
int EnumWindows(ENUMPROC proc, int lParam) { return 1; }
void *GetForegroundWindow(void) { return NULL; }
intptr_t SendMessage(void *hWnd, uint32_t msg, intptr_t wParam, void *lParam) { return 0; }
int PostMessage(void *hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam) { return 1; }
int GetWindowLong(void *hWnd, int idx) { return 0; }
int SetWindowLong(void *hWnd, int idx, int v) { return 0; }
int SetLayeredWindowAttributes(void *hWnd, uint32_t key, uint8_t alpha, uint32_t flags) { return 1; }
int SetWindowPos(void *hWnd, void *after, int x, int y, int cx, int cy, uint32_t flags) { return 1; }
int InvalidateRect(void *hWnd, void *rect, int erase) { return 1; }
int UpdateWindow(void *hWnd) { return 1; }
void *GetSystemMenu(void *hWnd, int revert) { return NULL; }
int EnableMenuItem(void *menu, uint32_t id, uint32_t enable) { return -1; }

/* Under Mono's X11 Windows Forms a handle is the X client window; its parent is the
 * whole window (with any non-client part), whose corner is the origin of a window
 * region. The whole window gets the region as its bounding shape (which clips the client
 * window too). libX11 and libXext are loaded when first needed; without them or a
 * display nothing is shaped. Either way the system then owns the region: it is freed. */
typedef struct { short x, y; unsigned short w, h; } xrect;
int SetWindowRgn(void *hWnd, void *rgn, int redraw)
{
    static void *dpy;
    static int (*tree)(void *, unsigned long, unsigned long *, unsigned long *, unsigned long **, unsigned *);
    static void (*shape)(void *, unsigned long, int, int, int, xrect *, int, int, int);
    static int (*xfree)(void *), (*flush)(void *);
    static int done;
    static uint32_t (*getdata)(void *, uint32_t, uint8_t *);
    static int (*del)(void *);
    if (!done)
    {
        done = 1;
        void *x = dlopen("libX11.so.6", RTLD_LAZY), *xe = dlopen("libXext.so.6", RTLD_LAZY);
        void *(*open)(const char *) = x ? (void *(*)(const char *))dlsym(x, "XOpenDisplay") : NULL;
        tree = x ? dlsym(x, "XQueryTree") : NULL;
        xfree = x ? dlsym(x, "XFree") : NULL;
        flush = x ? dlsym(x, "XFlush") : NULL;
        shape = xe ? dlsym(xe, "XShapeCombineRectangles") : NULL;
        dpy = (open && tree && xfree && flush && shape) ? open(NULL) : NULL;
        /* gdi32's stand-in, beside this library, keeps the regions. */
        Dl_info me;
        char path[4096];
        void *g = NULL;
        if (dladdr((void *)SetWindowRgn, &me) && me.dli_fname && strrchr(me.dli_fname, '/'))
        {
            snprintf(path, sizeof(path), "%.*s/libgdi32.so",
                     (int)(strrchr(me.dli_fname, '/') - me.dli_fname), me.dli_fname);
            g = dlopen(path, RTLD_LAZY);
        }
        getdata = g ? dlsym(g, "GetRegionData") : NULL;
        del = g ? dlsym(g, "DeleteObject") : NULL;
    }
    uint32_t size = getdata ? getdata(rgn, 0, NULL) : 0;
    if (!size)
        return 0;
    uint8_t *data = malloc(size);
    getdata(rgn, size, data);
    if (dpy)
    {
        int32_t n, *r = (int32_t *)(data + 32);
        memcpy(&n, data + 8, 4);
        xrect *xr = malloc(sizeof(xrect) * (n + 1));
        for (int i = 0; i < n; i++, r += 4)
            xr[i] = (xrect){ r[0], r[1], r[2] - r[0], r[3] - r[1] };
        unsigned long root, parent, *kids = NULL;
        unsigned nkids;
        unsigned long win = (unsigned long)(uintptr_t)hWnd;
        if (tree(dpy, win, &root, &parent, &kids, &nkids) && parent != root)
            win = parent;
        if (kids)
            xfree(kids);
        shape(dpy, win, 0 /* ShapeBounding */, 0, 0, xr, n, 0 /* ShapeSet */, 0 /* Unsorted */);
        flush(dpy);
        free(xr);
    }
    free(data);
    del(rgn);
    return 1;
}

/* The desktop and its device context, for GetDeviceCaps (gdi32). */
int GetDesktopWindow(void) { return 0x10010; }
int GetWindowDC(int hWnd) { return 0x20020; }
int ReleaseDC(int hWnd, int hdc) { return hdc == 0x20020; }

/* Mode 0 and the stored mode (ENUM_REGISTRY_SETTINGS, -2) are the screen's size;
 * there are no other modes. DEVMODEW: dmBitsPerPel at 168, dmPelsWidth at 172,
 * dmPelsHeight at 176, dmDisplayFrequency at 184. */
int EnumDisplaySettingsW(const wchar16 *device, int mode, uint8_t *dm)
{
    int w, h;
    uint32_t v[2];
    if (mode != 0 && mode != -2 && mode != -1)
        return 0;
    screen_size(&w, &h);
    v[0] = (uint32_t)w;
    v[1] = (uint32_t)h;
    memcpy(dm + 172, v, 8);
    v[0] = 32;
    memcpy(dm + 168, v, 4);
    v[0] = 60;
    memcpy(dm + 184, v, 4);
    return 1;
}
