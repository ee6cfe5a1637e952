/* Stand-in for VistaAudioMixer.dll: the mixer of the one microphone, its input
 * volume scale (0..10) and its mixer lines' names. */
#include "common.h"

static int scale = 8, open_mixer;

/* Opens the mixer of the device named in buf and writes back its lines' names,
 * ';'-separated and terminated. */
int CreateAudioMixer(wchar16 *buf)
{
    open_mixer = 1;
    if (buf)
        u8to16("Microphone Boost", buf, 17);
    return 1;
}

int DeleteAudioMixer(void)
{
    open_mixer = 0;
    return 0;
}

int GetVolumeScale(void)
{
    return scale;
}

int SetVolumeScale(int tick)
{
    if (tick < 0 || tick > 10)
        return 0;
    scale = tick;
    return 1;
}
