/* Stand-in for QCARWrapper, the tracking SDK's native library: a camera and tracker with only
   the functions CameraDevice.cs and QCAR.cs call, plus the host's side: delivering a camera frame
   (qcarDeliverFrame), reading it back (qcarGetFrame, for Image) and reading the engine version
   it was handed (getUnityVersionNative). Calls out of order return 0. */
#include <math.h>
#include <stdlib.h>
#include <string.h>

typedef struct { int width; int height; float frameRate; } VideoModeData;

enum { CAMERA_DEINIT, CAMERA_STOPPED, CAMERA_STARTED };
enum { FOCUS_MODE_CONTINUOUSAUTO = 2, FOCUS_MODE_MACRO = 4 };
/* Image.PIXEL_FORMAT: 0 is no format, 1 to 4 are RGB565, RGB888, GRAYSCALE and RGBA8888. */
enum { FORMAT_RGBA8888 = 4, FORMAT_COUNT = 5 };

/* MODE_DEFAULT (-1), MODE_OPTIMIZE_SPEED (-2) and MODE_OPTIMIZE_QUALITY (-3), in that order. */
static const VideoModeData modes[] = { { 640, 480, 30.0f }, { 320, 240, 60.0f }, { 1280, 720, 24.0f } };
static const int modeCount = sizeof modes / sizeof modes[0];
/* The vertical field of view of the stand-in camera, in degrees. */
static const double fieldOfView = 45.0;
/* The least and most each QCARHint takes. */
static const int hintMin[] = { 1, 0, 0 }, hintMax[] = { 5, 1, 1000 };

static int camera = CAMERA_DEINIT, selected, torch, focus, rendererDirty, versionSet;
static int version[3], hints[3];
static unsigned formats;
static struct { int width, height, size; unsigned char *pixels; } frames[FORMAT_COUNT];

static int modeIndex(int idx) { return idx < 0 ? -idx - 1 : idx; }

static void dropFrame(int format)
{
    free(frames[format].pixels);
    memset(&frames[format], 0, sizeof frames[format]);
}

int cameraDeviceInitCamera(void)
{
    if (camera != CAMERA_DEINIT) return 0;
    camera = CAMERA_STOPPED;
    return 1;
}

int cameraDeviceDeinitCamera(void)
{
    if (camera != CAMERA_STOPPED) return 0;
    camera = CAMERA_DEINIT;
    for (int f = 0; f < FORMAT_COUNT; f++) dropFrame(f);
    return 1;
}

int cameraDeviceStartCamera(void)
{
    if (camera != CAMERA_STOPPED) return 0;
    camera = CAMERA_STARTED;
    rendererDirty = 1;
    return 1;
}

int cameraDeviceStopCamera(void)
{
    if (camera != CAMERA_STARTED) return 0;
    camera = CAMERA_STOPPED;
    torch = 0;
    return 1;
}

int cameraDeviceGetNumVideoModes(void) { return modeCount; }

void cameraDeviceGetVideoMode(int idx, VideoModeData *videoMode)
{
    int i = modeIndex(idx);
    if (i < modeCount) *videoMode = modes[i];
    else memset(videoMode, 0, sizeof *videoMode);
}

int cameraDeviceSelectVideoMode(int idx)
{
    int i = modeIndex(idx);
    if (camera == CAMERA_STARTED || i >= modeCount) return 0;
    selected = i;
    rendererDirty = 1;
    return 1;
}

int cameraDeviceSetFlashTorchMode(int on)
{
    if (camera != CAMERA_STARTED) return 0;
    torch = on != 0;
    return 1;
}

/* The stand-in camera has neither continuous autofocus nor a macro lens. */
int cameraDeviceSetFocusMode(int mode)
{
    if (camera == CAMERA_DEINIT || mode < 0 || mode > FOCUS_MODE_MACRO
        || mode == FOCUS_MODE_CONTINUOUSAUTO || mode == FOCUS_MODE_MACRO) return 0;
    focus = mode;
    return 1;
}

int qcarSetFrameFormat(int format, int enabled)
{
    if (format < 1 || format >= FORMAT_COUNT) return 0;
    if (enabled) formats |= 1u << format;
    else {
        formats &= ~(1u << format);
        dropFrame(format);
    }
    return 1;
}

/* Success once the host has handed over the engine version, which brings the library up. */
int getInitErrorCode(void) { return versionSet ? 0 : -1; }

/* Set when the video mode or the camera's running changes; reading it clears it. */
int isRendererDirty(void)
{
    int dirty = rendererDirty;
    rendererDirty = 0;
    return dirty;
}

int qcarSetHint(int hint, int value)
{
    if (hint < 0 || hint > 2 || value < hintMin[hint] || value > hintMax[hint]) return 0;
    hints[hint] = value;
    return 1;
}

/* Alpha is needed while the camera hands out RGBA8888 images. */
int qcarRequiresAlpha(void) { return (formats >> FORMAT_RGBA8888) & 1; }

/* A column-major perspective matrix for the selected mode's aspect, turned by the screen
   orientation (Unity's ScreenOrientation: 1 Portrait, 2 PortraitUpsideDown, 3 LandscapeLeft,
   4 LandscapeRight) so that the camera image, which is landscape, fills the screen. */
int getProjectionGL(float nearClip, float farClip, float *m, int screenOrientation)
{
    static const double turns[] = { 0, 90, 270, 0, 180 };
    double turn = (screenOrientation >= 0 && screenOrientation <= 4 ? turns[screenOrientation] : 0) * M_PI / 180;
    double f = 1 / tan(fieldOfView * M_PI / 360);
    double sx = f * modes[selected].height / modes[selected].width, sy = f;
    double c = cos(turn), s = sin(turn);
    memset(m, 0, 16 * sizeof *m);
    m[0] = (float)(c * sx);
    m[1] = (float)(s * sx);
    m[4] = (float)(-s * sy);
    m[5] = (float)(c * sy);
    m[10] = -(farClip + nearClip) / (farClip - nearClip);
    m[11] = -1;
    m[14] = -2 * farClip * nearClip / (farClip - nearClip);
    return 1;
}

void setUnityVersionNative(int major, int minor, int change)
{
    version[0] = major;
    version[1] = minor;
    version[2] = change;
    versionSet = 1;
}

void getUnityVersionNative(int *v) { memcpy(v, version, sizeof version); }

int qcarDeliverFrame(int format, int width, int height, const unsigned char *pixels, int size)
{
    if (camera != CAMERA_STARTED || format < 1 || format >= FORMAT_COUNT || !(formats >> format & 1)) return 0;
    dropFrame(format);
    frames[format].pixels = malloc(size);
    memcpy(frames[format].pixels, pixels, size);
    frames[format].width = width;
    frames[format].height = height;
    frames[format].size = size;
    return 1;
}

/* Returns the byte size of the latest frame in the format, 0 when there is none, and copies it
   into pixels when they can hold it. */
int qcarGetFrame(int format, int *width, int *height, unsigned char *pixels, int capacity)
{
    if (format < 1 || format >= FORMAT_COUNT) return 0;
    *width = frames[format].width;
    *height = frames[format].height;
    if (pixels && capacity >= frames[format].size) memcpy(pixels, frames[format].pixels, frames[format].size);
    return frames[format].size;
}
