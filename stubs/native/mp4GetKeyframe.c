/* Stand-in for mp4GetKeyframe.dll: lists the key frames of an mp4 (seconds, one a
 * line) into a text file, by handing on to Debian's ffprobe. */
#include "common.h"
#include <stdio.h>
#include <stdlib.h>
#include <sys/wait.h>
#include <unistd.h>

/* 0 when the list was written. */
int mp4GetKeyframeW(const wchar16 *wmp4, const wchar16 *wtxt)
{
    char *mp4 = upath(wmp4), *txt = upath(wtxt);
    char *argv[] = {"ffprobe", "-v", "error", "-select_streams", "v:0", "-skip_frame", "nokey",
                    "-show_entries", "frame=best_effort_timestamp_time", "-of", "csv=p=0",
                    mp4, NULL};
    int fd, st, n = 0, r = -1;
    FILE *out = (mp4 && txt) ? fopen(txt, "w") : NULL;
    pid_t pid = out ? run_bg(argv, &fd) : -1;
    if (pid > 0)
    {
        FILE *in = fdopen(fd, "r");
        char line[128];
        while (fgets(line, sizeof line, in))
        {
            double t;
            if (sscanf(line, "%lf", &t) == 1)
            {
                fprintf(out, "%.3f\n", t);
                n++;
            }
        }
        fclose(in);
        waitpid(pid, &st, 0);
        r = n > 0 ? 0 : -1;
    }
    if (out)
        fclose(out);
    free(mp4);
    free(txt);
    return r;
}
