/* Stand-in for fsRecorder_v10.dll, the recorder and its devices. The devices are
 * plain: one camera ("Camera 1") and two microphones, "Microphone 1", which hears a
 * room's hiss, and "Microphone 2 (silent)", which hears nothing (level 0); they are
 * always there and never muted. The recorder writes placeholder media, in real time, at
 * the paths it is given, by handing on to Debian's ffmpeg: the screen media (a grey frame
 * of the capture area's size with the microphone's sound, ending in the media tag of
 * common.h: version 10, not encrypted), the camera video when asked (a dark frame of the
 * project's camera size) and a cursor track; it reports the elapsed milliseconds. A test
 * recording writes 16 kHz mono 16-bit raw sound. */
#include "common.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define CAMERA "Camera 1"
#define CAMERA_SIZES "160x120 240x180 320x240 640x480 1280x720"
#define MIC "Microphone 1"
#define SILENT_MIC "Microphone 2 (silent)"

static char video_dev[256] = CAMERA, audio_dev[256] = MIC;
static int dev_open, suppression, sys_audio, yellow_bg, fps = 10, keyint = 3;
static int cap_l, cap_t, cap_r = -1, cap_b = -1, start_pos;
static char *f_fs, *f_fsp, *f_video, *f_cursor;
static job rec;
static args rec_args;
static int recording, rec_len;
static long long rec_t0, test_t0;
static char *test_file;
static int testing, test_len;

static long long now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return (long long)t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

/* Writes text into a UTF-16 buffer of n units. */
static int put16(const char *text, wchar16 *buf, int n)
{
    if (buf && n > 0)
        u8to16(text, buf, n);
    return 1;
}

int fsQueryVideoDevice(wchar16 *buf, int n)
{
    return put16(CAMERA "\t\t" CAMERA_SIZES, buf, n);
}

int fsQueryAudioDevice(wchar16 *buf, int n)
{
    put16(MIC "\t\n" SILENT_MIC "\t", buf, n);
    return 2;
}

/* 1 when a microphone is set and it hears the room. */
static int heard(void)
{
    return audio_dev[0] && strcmp(audio_dev, SILENT_MIC) != 0;
}

static void set_dev(char *dev, const wchar16 *name)
{
    char *s = u16to8(name);
    snprintf(dev, 256, "%s", s ? s : "");
    free(s);
}

int fsSetVideoDevice(const wchar16 *name)
{
    set_dev(video_dev, name);
    return 0;
}

int fsSetAudioDevice(const wchar16 *name)
{
    set_dev(audio_dev, name);
    return 0;
}

int fsGetAudioDevice(wchar16 *buf)
{
    put16(audio_dev, buf, 1024);
    return 0;
}

int fsResetAVDevice(void)
{
    dev_open = 0;
    return 1;
}

/* -1 no usable microphone, 1 the camera set is not there, 3 all open. */
static int open_devices(void)
{
    if (strcmp(audio_dev, MIC) != 0 && strcmp(audio_dev, SILENT_MIC) != 0)
        return -1;
    dev_open = 1;
    return (video_dev[0] && strcmp(video_dev, CAMERA) != 0) ? 1 : 3;
}

/* buf is a wide char[1024]: on 1/3 it gets the microphone's mixer lines, ';'-separated. */
int CheckAVDevice(void *hwnd, int w, int h, wchar16 *buf)
{
    int r = open_devices();
    if (r > 0 && buf)
        put16("Microphone Boost", buf, 1024);
    return r;
}

int CloseAVDevice(int keepPreview)
{
    dev_open = 0;
    return 0;
}

int EncoderQueryDevice(void)
{
    return open_devices();
}

int EncoderInitDevice(void)
{
    return open_devices();
}

int EncoderCloseDevice(void)
{
    dev_open = 0;
    return 0;
}

/* The open microphone's input level, 0..100: a room's hiss with a voice now and then. */
int GetAudioVolume(void)
{
    if (!heard() || !(dev_open || recording || testing))
        return 0;
    return 20 + rand() % 40;
}

void fsSetAudioSuppressionLevel(int n)
{
    suppression = n;
}

int CanRecordSystemAudio(void)
{
    return 0; /* no system sound to take here */
}

void EnableRecSystemAudio(int b)
{
    sys_audio = b;
}

void EnableAddCursorYellowBG(int b)
{
    yellow_bg = b;
}

int SetCaptureArea(int l, int t, int r, int b)
{
    cap_l = l;
    cap_t = t;
    cap_r = r;
    cap_b = b;
    return 0;
}

int SetCaptureFrameRate(int f)
{
    fps = f > 0 ? (f > 30 ? 30 : f) : 10;
    return 0;
}

void SetCaptureKeyframeInterval(int s)
{
    keyint = s > 0 ? s : 1;
}

int SetVolumeMeter(void *hwnd)
{
    return 0;
}

void EncoderSetVideoPreviewHandle(void *hwnd)
{
}

void EncoderSetStartEncodePosForInteIndex(int ms)
{
    start_pos = ms;
}

int EncoderSetFilename(const wchar16 *fs, const wchar16 *fsp, const wchar16 *inte,
                       const wchar16 *video, const wchar16 *cursor, const wchar16 *cursorPic)
{
    free(f_fs);
    free(f_fsp);
    free(f_video);
    free(f_cursor);
    f_fs = upath(fs);
    f_fsp = upath(fsp);
    f_video = upath(video);
    f_cursor = upath(cursor);
    return empty(f_fs) ? -1 : 0;
}

/* The camera size of the project's recording profile (<video><size>WxH</size>). */
static void camera_size(int *w, int *h)
{
    FILE *f = empty(f_fsp) ? NULL : fopen(f_fsp, "rb");
    char buf[65536];
    size_t n = f ? fread(buf, 1, sizeof buf - 1, f) : 0;
    *w = 320;
    *h = 240;
    if (f)
        fclose(f);
    buf[n] = 0;
    char *p = strstr(buf, "<profile"), *v = p ? strstr(p, "<video") : NULL;
    char *s = v ? strstr(v, "<size>") : NULL;
    if (s && sscanf(s + 6, "%dx%d", w, h) != 2)
    {
        *w = 320;
        *h = 240;
    }
}

static void *rec_work(void *p)
{
    job_ffmpeg(&rec, 0, rec_args.v);
    return NULL;
}

/* > 0 started. */
int EncoderStart(int time)
{
    int w = cap_r - cap_l + 1, h = cap_b - cap_t + 1, cw, ch;
    if (recording || empty(f_fs))
        return 0;
    if (w < 16 || h < 16)
        screen_size(&w, &h);
    job_reap(&rec);
    args_free(&rec_args);
    mkdirs_for(f_fs);
    arg(&rec_args, "-re");
    arg(&rec_args, "-f");
    arg(&rec_args, "lavfi");
    arg(&rec_args, "-i");
    argf(&rec_args, "color=c=0x808080:s=%dx%d:r=%d", w & ~1, h & ~1, fps);
    arg(&rec_args, "-re");
    arg(&rec_args, "-f");
    arg(&rec_args, "lavfi");
    arg(&rec_args, "-i");
    arg(&rec_args, heard() ? "anoisesrc=a=0.02:r=48000:c=pink" : "anullsrc=r=48000:cl=mono");
    if (!empty(f_video))
    {
        camera_size(&cw, &ch);
        mkdirs_for(f_video);
        arg(&rec_args, "-re");
        arg(&rec_args, "-f");
        arg(&rec_args, "lavfi");
        arg(&rec_args, "-i");
        argf(&rec_args, "color=c=0x203040:s=%dx%d:r=15", cw & ~1, ch & ~1);
    }
    const char *screen[] = {"-map", "0:v", "-map", "1:a", "-c:v", "libx264", "-preset",
                            "ultrafast", "-pix_fmt", "yuv420p", "-c:a", "aac", "-f", "mp4", NULL};
    for (int i = 0; screen[i]; i++)
        arg(&rec_args, screen[i]);
    arg(&rec_args, "-g");
    argf(&rec_args, "%d", fps * keyint);
    arg(&rec_args, f_fs);
    if (!empty(f_video))
    {
        const char *cam[] = {"-map", "2:v", "-c:v", "libx264", "-preset", "ultrafast",
                             "-pix_fmt", "yuv420p", "-f", "mp4", NULL};
        for (int i = 0; cam[i]; i++)
            arg(&rec_args, cam[i]);
        arg(&rec_args, f_video);
    }
    if (job_start(&rec, rec_work, NULL) != 0)
        return 0;
    /* The clock starts with the media: wait for ffmpeg's first report. */
    long long t = now_ms();
    while (rec.running && rec.pos <= 0 && now_ms() - t < 5000)
        usleep(20000);
    if (!rec.running)
        return 0;
    rec_t0 = now_ms() - rec.pos;
    recording = 1;
    return 1;
}

/* The recorded position (ms since EncoderStart), 0 when not recording. */
int AddKeyFrame(int type)
{
    if (!recording)
        return 0;
    int ms = (int)(now_ms() - rec_t0);
    return ms > 0 ? ms : 1;
}

/* Ends the recording: the files are complete on return; the recorded length in ms. */
int EncoderStop(int skip)
{
    struct stat st;
    if (!recording)
        return -1;
    rec_len = (int)(now_ms() - rec_t0);
    recording = 0;
    job_stop(&rec);
    while (rec.running)
        usleep(20000);
    job_reap(&rec);
    if (!empty(f_cursor))
    {
        /* The cursor track: time (ms) and position, the cursor resting mid-area. */
        FILE *f = fopen(f_cursor, "w");
        if (f)
        {
            int x = (cap_l + cap_r) / 2, y = (cap_t + cap_b) / 2;
            fprintf(f, "0 %d %d\n%d %d %d\n", x, y, rec_len, x, y);
            fclose(f);
        }
    }
    if (stat(f_fs, &st) != 0 || st.st_size == 0)
        return -1;
    /* The media's tag (common.h): version 10, not encrypted. */
    FILE *f = fopen(f_fs, "ab");
    if (f)
    {
        fprintf(f, "%c%c%c%cfreeFSMEDIA %04X %d\n", 0, 0, 0, MEDIA_TAG_LEN, 0x0A00, 0);
        fclose(f);
    }
    return rec_len;
}

int StartTestRecordAudio(const wchar16 *file)
{
    free(test_file);
    test_file = upath(file);
    if (empty(test_file) || !audio_dev[0])
        return 0;
    test_t0 = now_ms();
    testing = 1;
    return 1;
}

int StopTestRecordAudio(void)
{
    if (!testing)
        return 0;
    testing = 0;
    test_len = (int)(now_ms() - test_t0);
    FILE *f = fopen(test_file, "wb");
    if (!f)
        return 0;
    for (long i = 0; i < (long)test_len * 16; i++)
    {
        int16_t s = heard() ? (int16_t)(rand() % 1200 - 600) : 0;
        fwrite(&s, 2, 1, f);
    }
    fclose(f);
    return 1;
}

int GetTestRecordTime(void)
{
    return testing ? (int)(now_ms() - test_t0) : test_len;
}

/* 1 when the file holds a video stream (ffprobe), 0 when not. */
int CheckVideoFile(const wchar16 *file)
{
    char *p = upath(file);
    int w, h, r = (!empty(p) && media_dim(p, &w, &h) == 0) ? 1 : 0;
    free(p);
    return r;
}
