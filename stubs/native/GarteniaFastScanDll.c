/* Stand-in for the fast scan acquisition card library (Fastscan_* calls): no card is attached. */
#include <stddef.h>

#define FS_OK 0
#define FS_INVALID_ARGS 1
#define FS_OTHER_ERROR 2

typedef int FS_STATUS;

FS_STATUS Fastscan_GetDriverVersion(unsigned int *version)
{
    if (version == NULL) {
        return FS_INVALID_ARGS;
    }
    *version = 0;
    return FS_OK;
}

FS_STATUS Fastscan_Open(unsigned int index, void **handle)
{
    (void)index;
    *handle = NULL;
    return FS_OTHER_ERROR;
}

/* No handle is ever handed out, so every call on a card or buffer fails. */
FS_STATUS Fastscan_Close(void *h) { (void)h; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_GetFirmwareVersion(void *h, unsigned int *v) { (void)h; *v = 0; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_ClearLog(void *h) { (void)h; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_ResetDevice(void *h) { (void)h; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_GetDACWaveformMaxLength(void *h, unsigned int *n) { (void)h; *n = 0; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_SetDACWaveformData(void *h, unsigned int n, const short *data) { (void)h; (void)n; (void)data; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_SetDACOffset(void *h, unsigned short offset) { (void)h; (void)offset; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_SetIInputSettings(void *h, unsigned int s) { (void)h; (void)s; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_SetEInputSettings(void *h, unsigned int s) { (void)h; (void)s; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_SetDACFilter(void *h, unsigned int f) { (void)h; (void)f; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_GetMaxSampleLimit(void *h, unsigned int *n) { (void)h; *n = 0; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_SetSampleDuration(void *h, unsigned int n) { (void)h; (void)n; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_GetDataBufferQueueCount(void *h, unsigned int *n) { (void)h; *n = 0; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_GetNextDataBuffer(void *h, void **buf) { (void)h; *buf = NULL; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_ReleaseDataBuffer(void *buf) { (void)buf; return FS_OTHER_ERROR; }
void *Fastscan_GetDataStart(void *buf) { (void)buf; return NULL; }
void *Fastscan_GetDataEnd(void *buf) { (void)buf; return NULL; }
FS_STATUS Fastscan_Arm(void *h) { (void)h; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_UnArm(void *h) { (void)h; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_IsArmed(void *h, int *armed) { (void)h; *armed = 0; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_IsAcquiringData(void *h, int *busy) { (void)h; *busy = 0; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_Abort(void *h) { (void)h; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_SetDDSFrequency(void *h, double f) { (void)h; (void)f; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_SetDACDivisor(void *h, unsigned short d) { (void)h; (void)d; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_SetADCDivisor(void *h, unsigned short d) { (void)h; (void)d; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_SetAverageMode(void *h, unsigned int m) { (void)h; (void)m; return FS_OTHER_ERROR; }
FS_STATUS Fastscan_SetWindowModeParams(void *h, unsigned int w, unsigned int s) { (void)h; (void)s; (void)w; return FS_OTHER_ERROR; }
