/* Shared helpers of the native stand-ins (linked into each stand-in library):
 * UTF-16 strings from CharSet.Unicode imports, Windows paths, running a program,
 * media facts through Debian's ffprobe, background jobs and the .ecmx container. */
#ifndef STANDIN_COMMON_H
#define STANDIN_COMMON_H

#include <stdint.h>
#include <pthread.h>
#include <sys/types.h>

typedef uint16_t wchar16;

/* UTF-16 -> malloc'd UTF-8 (NULL stays NULL). */
char *u16to8(const wchar16 *s);
/* UTF-8 -> UTF-16 into buf of n units, always terminated. */
void u8to16(const char *s, wchar16 *buf, int n);
/* A path from the caller, '\' turned into '/' (malloc'd; NULL stays NULL). */
char *upath(const wchar16 *s);
char *apath(const char *s);
/* 1 when the string is NULL or empty. */
int empty(const char *s);

/* Runs argv[0] (searched in PATH) with argv; waits; returns its exit status or -1.
 * out: when not NULL, the first outlen-1 bytes of its standard output. */
int run_wait(char *const argv[], char *out, int outlen);
/* Starts argv with standard output on a pipe (*fd), standard error to /dev/null. */
pid_t run_bg(char *const argv[], int *fd);

/* Duration of a media file in ms (ffprobe), -1 when it is not media. */
int media_ms(const char *path);
/* Width and height of the first video stream; 0 when found. */
int media_dim(const char *path, int *w, int *h);

/* A background job that runs ffmpeg (or any worker) and reports its progress. */
typedef struct job
{
    pthread_t th;
    volatile int running;  /* 1 while the worker runs */
    volatile int stop;     /* set by the Stop call */
    volatile int pos;      /* progress in ms of output written */
    volatile int result;   /* 0 done, <0 failed or stopped */
    volatile pid_t pid;    /* the ffmpeg it waits for, 0 when none */
    void *(*work)(void *); /* the worker */
    void *arg;
} job;
int job_start(job *j, void *(*work)(void *), void *arg);
/* Joins a finished worker so that the job can be started again. */
void job_reap(job *j);
/* Asks the job to stop and ends its ffmpeg. */
void job_stop(job *j);
/* Runs ffmpeg with args (after "-y -nostdin -v error -progress pipe:1"), counts its
 * out_time into j->pos starting from base ms; returns ffmpeg's exit status. */
int job_ffmpeg(job *j, int base, char *const args[]);

/* ---- the .ecmx container of the stand-ins: a header line, then entries
 *      "F <size> <name>\n" each followed by <size> bytes of the file. Entry names are
 *      the roles of the extended data ("fsp", "cursor", "photo", "inte", "bgm"),
 *      "images/<relative path>" and "media/<name>" (the files the .fsp's items list). ---- */
#define CONT_MAGIC "ECMX-STANDIN 1\n"
typedef struct centry { char *name; char *data; long size; } centry;
typedef struct cont { centry *e; int n; } cont;
/* Reads path; 0 ok, -1 not a container (or missing). */
int cont_load(const char *path, cont *c);
/* Writes the container atomically; 0 ok. */
int cont_save(const char *path, const cont *c);
void cont_free(cont *c);
centry *cont_find(cont *c, const char *name);
/* Sets an entry from a file (0 ok; -1 when the file can't be read). */
int cont_put_file(cont *c, const char *name, const char *file);
void cont_put(cont *c, const char *name, char *data, long size);
void cont_del(cont *c, const char *name);
/* Removes every entry under prefix ("images/"). */
void cont_del_prefix(cont *c, const char *prefix);
/* Writes an entry to file, creating its folder; 0 ok, -1 missing or failed. */
int cont_get_file(cont *c, const char *name, const char *file);
/* Stores the extended data: each role from its file ("" or a missing file removes it),
 * images/ from the folder, and media/ from the files the .fsp lists found beside it
 * (a listed one not there keeps its stored copy; one no longer listed is dropped).
 * cont_get_extend writes the roles asked for, images/ into the folder, and the media
 * beside the .fsp when it is asked for. Both return 0, or -1 when the container can't
 * be read or written. */
int cont_set_extend(const char *proj, const char *fsp, const char *csr, const char *photo,
                    const char *inte, const char *bgm, const char *images);
int cont_get_extend(const char *proj, const char *fsp, const char *csr, const char *photo,
                    const char *inte, const char *bgm, const char *images);

/* ---- a project's timeline: the <files><item begin end in fs video videoin/> of its .fsp ---- */
typedef struct seg { int begin, end, in, videoin; char *fs, *video; } seg;
/* Parses the items from the .fsp text; returns their number (*out malloc'd). */
int fsp_segs(const char *xml, seg **out);
/* Same, from a .fsp file. */
int fsp_segs_file(const char *fsp, seg **out);
void segs_free(seg *s, int n);
/* The end of the timeline (largest item end). */
int segs_end(const seg *s, int n);

/* The timeline of a container's project file; returns the number of items. */
int cont_segs(cont *c, seg **out);
/* 1 for the media entries ("media/<name>"). */
int cont_is_media(const char *name);
/* Writes the media entries into folder as <folder>/<name>. */
int cont_media_to(cont *c, const char *folder);
/* The length in ms of a project container (its timeline) or of a media file; 0 if none. */
int length_ms(const char *path);

/* An argument list that owns its strings. */
typedef struct args { char *v[256]; int n; } args;
void arg(args *a, const char *s);
void argf(args *a, const char *fmt, ...);
void args_free(args *a);
/* Adds the inputs that render [b, e) of the timeline (media files named relative to dir)
 * and gives in *graph (malloc'd) the filter making of them a stream [v] (w x h, when
 * w > 0; with the camera video inset at area {w, h, top, left} when area is given) and a
 * stream [a] (48 kHz stereo). Returns the number of inputs (0: nothing on the timeline
 * there). */
int timeline_args(args *a, const seg *s, int n, const char *dir, int b, int e, int w, int h,
                  const int *area, char **graph);

/* The stand-in's media (.fs, an mp4) end in a tag, an mp4 "free" box of MEDIA_TAG_LEN
 * bytes whose text is "FSMEDIA <format version, 4 hex digits> <encryption state>\n"
 * (written by the recorder; fsECT.exe resets the state). An old media file made by hand
 * can be that text alone, e.g. printf 'FSMEDIA 0605 1\n' > media.fs.
 * media_tag: 0 with *ver and *ect read from the tag, 1 when the file has none, -1 when it
 * can't be opened. */
#define MEDIA_TAG_LEN 23
int media_tag(const char *path, int *ver, int *ect);

/* The X screen's size (libX11, loaded when first needed); 1024x768 without a display. */
void screen_size(int *w, int *h);

/* mkdir -p of the folder of a file path. */
void mkdirs_for(const char *file);

#endif
