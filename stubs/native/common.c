/* Shared helpers of the native stand-ins: see common.h. */
#include "common.h"
#include <errno.h>
#include <fcntl.h>
#include <signal.h>
#include <sys/prctl.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <dirent.h>
#include <dlfcn.h>
#include <sys/stat.h>
#include <sys/wait.h>
#include <unistd.h>

static char *attr(const char *tag, const char *end, const char *name);

char *u16to8(const wchar16 *s)
{
    if (!s)
        return NULL;
    size_t n = 0;
    while (s[n])
        n++;
    char *o = malloc(n * 3 + 1), *p = o;
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
            i++;
        }
        if (c < 0x80)
            *p++ = (char)c;
        else if (c < 0x800)
        {
            *p++ = (char)(0xC0 | (c >> 6));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            *p++ = (char)(0xE0 | (c >> 12));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            *p++ = (char)(0xF0 | (c >> 18));
            *p++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *p = 0;
    return o;
}

void u8to16(const char *s, wchar16 *buf, int n)
{
    const unsigned char *p = (const unsigned char *)s;
    int k = 0;
    while (*p && k < n - 1)
    {
        uint32_t c = *p++;
        if (c >= 0xF0)
        {
            c = ((c & 7) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F);
            p += 3;
        }
        else if (c >= 0xE0)
        {
            c = ((c & 15) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F);
            p += 2;
        }
        else if (c >= 0xC0)
        {
            c = ((c & 31) << 6) | (p[0] & 0x3F);
            p += 1;
        }
        if (c >= 0x10000)
        {
            if (k >= n - 2)
                break;
            c -= 0x10000;
            buf[k++] = (wchar16)(0xD800 + (c >> 10));
            buf[k++] = (wchar16)(0xDC00 + (c & 0x3FF));
        }
        else
            buf[k++] = (wchar16)c;
    }
    if (n > 0)
        buf[k] = 0;
}

char *apath(const char *s)
{
    if (!s)
        return NULL;
    char *o = strdup(s);
    for (char *p = o; *p; p++)
        if (*p == '\\')
            *p = '/';
    return o;
}

char *upath(const wchar16 *s)
{
    char *u = u16to8(s);
    char *o = apath(u);
    free(u);
    return o;
}

int empty(const char *s)
{
    return !s || !*s;
}

/* Starts a helper (ffmpeg, ffprobe): it ends with the thread that started it, so that
 * no helper outlives the program whose work it does. */
static pid_t spawn(char *const argv[], int *fd)
{
    int pfd[2] = {-1, -1};
    pid_t parent = getpid(), pid;
    if (fd && pipe2(pfd, O_CLOEXEC) != 0)
        return -1;
    pid = fork();
    if (pid == 0)
    {
        int nul = open("/dev/null", O_RDWR);
        dup2(nul, 0);
        dup2(fd ? pfd[1] : nul, 1);
        dup2(nul, 2);
        prctl(PR_SET_PDEATHSIG, SIGTERM);
        if (getppid() != parent)
            _exit(127);
        execvp(argv[0], argv);
        _exit(127);
    }
    if (fd)
    {
        close(pfd[1]);
        if (pid < 0)
            close(pfd[0]);
        else
            *fd = pfd[0];
    }
    return pid;
}

pid_t run_bg(char *const argv[], int *fd)
{
    return spawn(argv, fd);
}

static int wait_pid(pid_t pid)
{
    int st;
    while (waitpid(pid, &st, 0) < 0)
        if (errno != EINTR)
            return -1;
    return WIFEXITED(st) ? WEXITSTATUS(st) : -1;
}

int run_wait(char *const argv[], char *out, int outlen)
{
    int fd = -1, len = 0;
    pid_t pid = spawn(argv, out ? &fd : NULL);
    if (pid < 0)
        return -1;
    if (out)
    {
        char tmp[4096];
        ssize_t r;
        while ((r = read(fd, tmp, sizeof tmp)) > 0 || (r < 0 && errno == EINTR))
        {
            if (r > 0 && len < outlen - 1)
            {
                int k = (int)r < outlen - 1 - len ? (int)r : outlen - 1 - len;
                memcpy(out + len, tmp, k);
                len += k;
            }
        }
        out[len] = 0;
        close(fd);
    }
    return wait_pid(pid);
}

int media_ms(const char *path)
{
    char out[128];
    char *argv[] = {"ffprobe", "-v", "error", "-show_entries", "format=duration", "-of", "csv=p=0",
                    (char *)path, NULL};
    if (empty(path) || run_wait(argv, out, sizeof out) != 0 || out[0] < '0' || out[0] > '9')
        return -1;
    return (int)(atof(out) * 1000 + 0.5);
}

int media_dim(const char *path, int *w, int *h)
{
    char out[128];
    char *argv[] = {"ffprobe", "-v", "error", "-select_streams", "v:0", "-show_entries",
                    "stream=width,height", "-of", "csv=p=0:s=x", (char *)path, NULL};
    if (empty(path) || run_wait(argv, out, sizeof out) != 0 || sscanf(out, "%dx%d", w, h) != 2)
        return -1;
    return 0;
}

static void *job_main(void *p)
{
    job *j = p;
    j->work(j->arg);
    j->running = 0;
    return NULL;
}

int job_start(job *j, void *(*work)(void *), void *arg)
{
    job_reap(j);
    j->stop = 0;
    j->pos = 0;
    j->result = 0;
    j->pid = 0;
    j->work = work;
    j->arg = arg;
    j->running = 1;
    if (pthread_create(&j->th, NULL, job_main, j) != 0)
    {
        j->running = 0;
        j->result = -1;
        return -1;
    }
    return 0;
}

void job_reap(job *j)
{
    if (j->work && !j->running)
    {
        pthread_join(j->th, NULL);
        j->work = NULL;
    }
}

void job_stop(job *j)
{
    j->stop = 1;
    if (j->pid > 0)
        kill(j->pid, SIGTERM);
}

int job_ffmpeg(job *j, int base, char *const args[])
{
    char *argv[64];
    int n = 0, fd;
    char *head[] = {"ffmpeg", "-y", "-nostdin", "-v", "error", "-progress", "pipe:1", NULL};
    for (int i = 0; head[i]; i++)
        argv[n++] = head[i];
    for (int i = 0; args[i] && n < 63; i++)
        argv[n++] = args[i];
    argv[n] = NULL;
    if (j->stop)
        return -1;
    pid_t pid = spawn(argv, &fd);
    if (pid < 0)
        return -1;
    j->pid = pid;
    if (j->stop)
        kill(pid, SIGTERM);
    FILE *f = fdopen(fd, "r");
    char line[256];
    while (fgets(line, sizeof line, f))
    {
        long long us;
        if (sscanf(line, "out_time_us=%lld", &us) == 1 && us > 0)
            j->pos = base + (int)(us / 1000);
    }
    fclose(f);
    int st = wait_pid(pid);
    j->pid = 0;
    return j->stop ? -1 : st;
}

/* ---------------- the container ---------------- */

static char *read_all(const char *file, long *size)
{
    FILE *f = fopen(file, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *d = malloc(n > 0 ? n : 1);
    if (n > 0 && fread(d, 1, n, f) != (size_t)n)
    {
        free(d);
        fclose(f);
        return NULL;
    }
    fclose(f);
    *size = n;
    return d;
}

void mkdirs_for(const char *file)
{
    char *d = strdup(file);
    for (char *p = d + 1; *p; p++)
    {
        if (*p == '/')
        {
            *p = 0;
            mkdir(d, 0777);
            *p = '/';
        }
    }
    free(d);
}

static int write_all(const char *file, const char *data, long size)
{
    mkdirs_for(file);
    FILE *f = fopen(file, "wb");
    if (!f)
        return -1;
    int ok = fwrite(data, 1, size, f) == (size_t)size;
    return (fclose(f) == 0 && ok) ? 0 : -1;
}

int cont_load(const char *path, cont *c)
{
    long n;
    c->e = NULL;
    c->n = 0;
    char *d = read_all(path, &n);
    if (!d)
        return -1;
    size_t ml = strlen(CONT_MAGIC);
    if (n == 0)
    {
        free(d);
        return 0;
    }
    if ((size_t)n < ml || memcmp(d, CONT_MAGIC, ml) != 0)
    {
        free(d);
        return -1;
    }
    long p = ml;
    while (p < n)
    {
        char *nl = memchr(d + p, '\n', n - p);
        long size;
        int off;
        if (!nl || sscanf(d + p, "F %ld %n", &size, &off) != 1 || size < 0 || d + p + off > nl ||
            nl + 1 + size > d + n)
            break;
        char *name = strndup(d + p + off, nl - (d + p + off));
        char *data = malloc(size > 0 ? size : 1);
        memcpy(data, nl + 1, size);
        cont_put(c, name, data, size);
        free(name);
        p = (nl + 1 - d) + size;
    }
    free(d);
    return 0;
}

int cont_save(const char *path, const cont *c)
{
    char *tmp = malloc(strlen(path) + 8);
    sprintf(tmp, "%s.~tmp", path);
    mkdirs_for(path);
    FILE *f = fopen(tmp, "wb");
    if (!f)
    {
        free(tmp);
        return -1;
    }
    int ok = fputs(CONT_MAGIC, f) >= 0;
    for (int i = 0; i < c->n && ok; i++)
    {
        ok = fprintf(f, "F %ld %s\n", c->e[i].size, c->e[i].name) > 0 &&
             fwrite(c->e[i].data, 1, c->e[i].size, f) == (size_t)c->e[i].size;
    }
    ok = (fclose(f) == 0) && ok;
    if (ok)
        ok = rename(tmp, path) == 0;
    else
        unlink(tmp);
    free(tmp);
    return ok ? 0 : -1;
}

void cont_free(cont *c)
{
    for (int i = 0; i < c->n; i++)
    {
        free(c->e[i].name);
        free(c->e[i].data);
    }
    free(c->e);
    c->e = NULL;
    c->n = 0;
}

centry *cont_find(cont *c, const char *name)
{
    for (int i = 0; i < c->n; i++)
        if (strcmp(c->e[i].name, name) == 0)
            return &c->e[i];
    return NULL;
}

void cont_put(cont *c, const char *name, char *data, long size)
{
    centry *e = cont_find(c, name);
    if (!e)
    {
        c->e = realloc(c->e, sizeof(centry) * (c->n + 1));
        e = &c->e[c->n++];
        e->name = strdup(name);
    }
    else
        free(e->data);
    e->data = data;
    e->size = size;
}

int cont_put_file(cont *c, const char *name, const char *file)
{
    long n;
    char *d = read_all(file, &n);
    if (!d)
        return -1;
    cont_put(c, name, d, n);
    return 0;
}

void cont_del(cont *c, const char *name)
{
    centry *e = cont_find(c, name);
    if (!e)
        return;
    free(e->name);
    free(e->data);
    *e = c->e[--c->n];
}

void cont_del_prefix(cont *c, const char *prefix)
{
    size_t l = strlen(prefix);
    for (int i = c->n - 1; i >= 0; i--)
        if (strncmp(c->e[i].name, prefix, l) == 0)
            cont_del(c, c->e[i].name);
}

int cont_get_file(cont *c, const char *name, const char *file)
{
    centry *e = cont_find(c, name);
    if (!e)
        return -1;
    return write_all(file, e->data, e->size);
}

/* The single-file roles of the extended data, in the order of the calls' arguments. */
static const char *roles[] = {"fsp", "cursor", "photo", "inte", "bgm"};

static void put_folder(cont *c, const char *dir, const char *prefix)
{
    DIR *d = opendir(dir);
    struct dirent *de;
    if (!d)
        return;
    while ((de = readdir(d)))
    {
        if (de->d_name[0] == '.' && (!de->d_name[1] || (de->d_name[1] == '.' && !de->d_name[2])))
            continue;
        char *full, *name;
        struct stat st;
        if (asprintf(&full, "%s/%s", dir, de->d_name) < 0)
            continue;
        if (asprintf(&name, "%s%s", prefix, de->d_name) < 0)
        {
            free(full);
            continue;
        }
        if (stat(full, &st) == 0 && S_ISDIR(st.st_mode))
        {
            char *sub;
            if (asprintf(&sub, "%s/", name) >= 0)
            {
                put_folder(c, full, sub);
                free(sub);
            }
        }
        else
            cont_put_file(c, name, full);
        free(full);
        free(name);
    }
    closedir(d);
}

/* The folder part of a file path (malloc'd, "." when none). */
static char *dir_of(const char *file)
{
    const char *sl = strrchr(file, '/');
    return sl ? strndup(file, sl - file) : strdup(".");
}

/* The media names (fs, video, cursor) the items of a .fsp list; returns their number. */
static int fsp_media(const char *fsp, char ***out)
{
    long size;
    int n = 0;
    char *x = read_all(fsp, &size);
    *out = NULL;
    if (!x)
        return 0;
    x = realloc(x, size + 1);
    x[size] = 0;
    const char *f = strstr(x, "<files"), *fe = f ? strstr(f, "</files>") : NULL;
    for (const char *p = f ? strstr(f, "<item") : NULL; p && fe && p < fe; p = strstr(p + 5, "<item"))
    {
        const char *e = strchr(p, '>');
        const char *names[] = {"fs", "video", "cursor"};
        if (!e)
            break;
        for (int i = 0; i < 3; i++)
        {
            char *v = attr(p, e, names[i]);
            if (empty(v))
            {
                free(v);
                continue;
            }
            *out = realloc(*out, sizeof(char *) * (n + 1));
            (*out)[n++] = v;
        }
    }
    free(x);
    return n;
}

int cont_set_extend(const char *proj, const char *fsp, const char *csr, const char *photo,
                    const char *inte, const char *bgm, const char *images)
{
    const char *files[] = {fsp, csr, photo, inte, bgm};
    cont c;
    if (empty(proj) || cont_load(proj, &c) != 0)
        return -1;
    for (int i = 0; i < 5; i++)
        if (empty(files[i]) || cont_put_file(&c, roles[i], files[i]) != 0)
            cont_del(&c, roles[i]);
    cont_del_prefix(&c, "images/");
    if (!empty(images))
        put_folder(&c, images, "images/");

    /* The media the project lists: taken from beside the .fsp when there, else kept. */
    char **names = NULL;
    int nn = empty(fsp) ? 0 : fsp_media(fsp, &names);
    char *dir = empty(fsp) ? NULL : dir_of(fsp);
    for (int i = 0; i < nn; i++)
    {
        char *name, *file;
        if (asprintf(&name, "media/%s", names[i]) < 0)
            continue;
        if (asprintf(&file, "%s/%s", dir, names[i]) >= 0)
        {
            cont_put_file(&c, name, file);
            free(file);
        }
        free(name);
    }
    for (int i = c.n - 1; i >= 0; i--)
    {
        if (strncmp(c.e[i].name, "media/", 6) != 0)
            continue;
        int listed = 0;
        for (int k = 0; k < nn && !listed; k++)
            listed = strcmp(c.e[i].name + 6, names[k]) == 0;
        if (!listed)
            cont_del(&c, c.e[i].name);
    }
    for (int i = 0; i < nn; i++)
        free(names[i]);
    free(names);
    free(dir);
    int r = cont_save(proj, &c);
    cont_free(&c);
    return r;
}

/* Writes every entry under prefix into folder (the prefix taken off). */
static void get_prefix(cont *c, const char *prefix, const char *folder)
{
    size_t l = strlen(prefix);
    for (int i = 0; i < c->n; i++)
    {
        char *file;
        if (strncmp(c->e[i].name, prefix, l) == 0 &&
            asprintf(&file, "%s/%s", folder, c->e[i].name + l) >= 0)
        {
            cont_get_file(c, c->e[i].name, file);
            free(file);
        }
    }
}

int cont_get_extend(const char *proj, const char *fsp, const char *csr, const char *photo,
                    const char *inte, const char *bgm, const char *images)
{
    const char *files[] = {fsp, csr, photo, inte, bgm};
    cont c;
    if (empty(proj) || cont_load(proj, &c) != 0)
        return -1;
    for (int i = 0; i < 5; i++)
        if (!empty(files[i]))
            cont_get_file(&c, roles[i], files[i]);
    if (!empty(images))
        get_prefix(&c, "images/", images);
    if (!empty(fsp))
    {
        char *dir = dir_of(fsp);
        get_prefix(&c, "media/", dir);
        free(dir);
    }
    cont_free(&c);
    return 0;
}

int cont_media_to(cont *c, const char *folder)
{
    get_prefix(c, "media/", folder);
    return 0;
}

/* ---------------- the timeline ---------------- */

static char *attr(const char *tag, const char *end, const char *name)
{
    size_t l = strlen(name);
    for (const char *p = tag; p && p < end; p++)
    {
        p = strstr(p, name);
        if (!p || p >= end)
            break;
        if ((p[-1] == ' ' || p[-1] == '\t' || p[-1] == '\n') && p[l] == '=' && p[l + 1] == '"')
        {
            const char *v = p + l + 2, *q = strchr(v, '"');
            if (!q || q > end)
                break;
            return strndup(v, q - v);
        }
    }
    return NULL;
}

static int attr_int(const char *tag, const char *end, const char *name)
{
    char *v = attr(tag, end, name);
    int r = v ? atoi(v) : 0;
    free(v);
    return r;
}

int fsp_segs(const char *xml, seg **out)
{
    int n = 0;
    *out = NULL;
    const char *f = xml ? strstr(xml, "<files") : NULL;
    const char *fe = f ? strstr(f, "</files>") : NULL;
    if (!f || !fe)
        return 0;
    for (const char *p = strstr(f, "<item"); p && p < fe; p = strstr(p + 5, "<item"))
    {
        const char *e = strchr(p, '>');
        if (!e)
            break;
        *out = realloc(*out, sizeof(seg) * (n + 1));
        seg *s = &(*out)[n++];
        s->begin = attr_int(p, e, "begin");
        s->end = attr_int(p, e, "end");
        s->in = attr_int(p, e, "in");
        s->videoin = attr_int(p, e, "videoin");
        s->fs = attr(p, e, "fs");
        s->video = attr(p, e, "video");
    }
    return n;
}

int fsp_segs_file(const char *fsp, seg **out)
{
    long size;
    char *d = read_all(fsp, &size);
    *out = NULL;
    if (!d)
        return 0;
    d = realloc(d, size + 1);
    d[size] = 0;
    int n = fsp_segs(d, out);
    free(d);
    return n;
}

void segs_free(seg *s, int n)
{
    for (int i = 0; i < n; i++)
    {
        free(s[i].fs);
        free(s[i].video);
    }
    free(s);
}

int segs_end(const seg *s, int n)
{
    int e = 0;
    for (int i = 0; i < n; i++)
        if (s[i].end > e)
            e = s[i].end;
    return e;
}

void arg(args *a, const char *s)
{
    if (a->n < 255)
        a->v[a->n++] = strdup(s);
    a->v[a->n] = NULL;
}

void argf(args *a, const char *fmt, ...)
{
    char *s;
    va_list ap;
    va_start(ap, fmt);
    if (vasprintf(&s, fmt, ap) >= 0 && a->n < 255)
        a->v[a->n++] = s;
    va_end(ap);
    a->v[a->n] = NULL;
}

void args_free(args *a)
{
    for (int i = 0; i < a->n; i++)
        free(a->v[i]);
    a->n = 0;
    a->v[0] = NULL;
}

/* Appends formatted text to *s. */
static void addf(char **s, const char *fmt, ...)
{
    char *t = NULL, *o = NULL;
    va_list ap;
    va_start(ap, fmt);
    if (vasprintf(&t, fmt, ap) >= 0 && asprintf(&o, "%s%s", *s ? *s : "", t) >= 0)
    {
        free(*s);
        *s = o;
    }
    free(t);
    va_end(ap);
}

static void add_input(args *a, const char *dir, const char *name, int ss, int t)
{
    char *file = apath(name);
    arg(a, "-ss");
    argf(a, "%.3f", ss / 1000.0);
    arg(a, "-t");
    argf(a, "%.3f", t / 1000.0);
    arg(a, "-i");
    if (file[0] == '/')
        arg(a, file);
    else
        argf(a, "%s/%s", dir, file);
    free(file);
}

int timeline_args(args *a, const seg *s, int n, const char *dir, int b, int e, int w, int h,
                  const int *area, char **out)
{
    char *g = NULL, *c = NULL;
    int k = 0, in = 0;
    for (int i = 0; i < n; i++)
    {
        int from = s[i].begin > b ? s[i].begin : b, to = s[i].end < e ? s[i].end : e;
        if (to <= from || empty(s[i].fs))
            continue;
        int fs = in++;
        add_input(a, dir, s[i].fs, s[i].in + from - s[i].begin, to - from);
        if (w > 0)
        {
            addf(&g, "[%d:v]scale=%d:%d:force_original_aspect_ratio=decrease,"
                     "pad=%d:%d:(ow-iw)/2:(oh-ih)/2,setsar=1,fps=15[v%d];", fs, w, h, w, h, k);
            if (area && area[0] > 0 && area[1] > 0 && !empty(s[i].video))
            {
                /* The camera video inset at the area. */
                add_input(a, dir, s[i].video, s[i].videoin + from - s[i].begin, to - from);
                addf(&g, "[%d:v]scale=%d:%d,setsar=1[c%d];[v%d][c%d]overlay=%d:%d:eof_action=pass[o%d];",
                     in++, area[0], area[1], k, k, k, area[3], area[2], k);
                addf(&c, "[o%d]", k);
            }
            else
                addf(&c, "[v%d]", k);
        }
        addf(&g, "[%d:a]aresample=48000,aformat=channel_layouts=stereo[a%d];", fs, k);
        addf(&c, "[a%d]", k);
        k++;
    }
    *out = NULL;
    if (k > 0)
        asprintf(out, "%s%sconcat=n=%d:v=%d:a=1%s[a]", g, c, k, w > 0, w > 0 ? "[v]" : "");
    free(g);
    free(c);
    return in;
}

int cont_segs(cont *c, seg **out)
{
    centry *e = cont_find(c, "fsp");
    *out = NULL;
    if (!e)
        return 0;
    char *x = strndup(e->data, e->size);
    int n = fsp_segs(x, out);
    free(x);
    return n;
}

int cont_is_media(const char *name)
{
    return strncmp(name, "media/", 6) == 0;
}

/* "H:MM:SS.mmm" -> ms. */
static int hms_ms(const char *v)
{
    int h = 0, m = 0;
    double sec = 0;
    if (!v || sscanf(v, "%d:%d:%lf", &h, &m, &sec) != 3)
        return 0;
    return (int)((h * 3600 + m * 60 + sec) * 1000 + 0.5);
}

int length_ms(const char *path)
{
    cont c;
    if (cont_load(path, &c) == 0)
    {
        seg *s;
        int n = cont_segs(&c, &s), e = segs_end(s, n);
        centry *f = cont_find(&c, "fsp");
        segs_free(s, n);
        if (e == 0 && f)
        {
            /* No items: the duration of the index. */
            char *x = strndup(f->data, f->size), *p = strstr(x, "<index"), *q = p ? strchr(p, '>') : NULL;
            char *v = q ? attr(p, q, "duration") : NULL;
            e = hms_ms(v);
            free(v);
            free(x);
        }
        cont_free(&c);
        return e;
    }
    int ms = media_ms(path);
    return ms > 0 ? ms : 0;
}

int media_tag(const char *path, int *ver, int *ect)
{
    char t[16] = {0};
    FILE *f = empty(path) ? NULL : fopen(path, "rb");
    if (!f)
        return -1;
    int ok = fseek(f, -15, SEEK_END) == 0 && fread(t, 1, 15, f) == 15 &&
             sscanf(t, "FSMEDIA %4x %1d\n", ver, ect) == 2;
    fclose(f);
    return ok ? 0 : 1;
}

void screen_size(int *w, int *h)
{
    static int sw = 1024, sh = 768, done;
    if (!done)
    {
        done = 1;
        void *x = dlopen("libX11.so.6", RTLD_LAZY);
        void *(*open)(const char *) = x ? (void *(*)(const char *))dlsym(x, "XOpenDisplay") : NULL;
        int (*dw)(void *, int) = x ? (int (*)(void *, int))dlsym(x, "XDisplayWidth") : NULL;
        int (*dh)(void *, int) = x ? (int (*)(void *, int))dlsym(x, "XDisplayHeight") : NULL;
        int (*ds)(void *) = x ? (int (*)(void *))dlsym(x, "XDefaultScreen") : NULL;
        int (*cl)(void *) = x ? (int (*)(void *))dlsym(x, "XCloseDisplay") : NULL;
        void *d = (open && dw && dh && ds && cl) ? open(NULL) : NULL;
        if (d)
        {
            sw = dw(d, ds(d));
            sh = dh(d, ds(d));
            cl(d);
        }
    }
    *w = sw;
    *h = sh;
}
