/* Stand-in for the Atmel instrument driver library (IV_* calls, FTDI status codes): no device is attached. */
#include <stddef.h>

#define FT_OK 0
#define FT_INVALID_HANDLE 1
#define FT_DEVICE_NOT_FOUND 2
#define FT_INVALID_PARAMETER 6
#define LIST_NUMBER_ONLY 0x80000000u
#define LIST_BY_INDEX 0x40000000u

typedef unsigned int FT_STATUS;

/* With LIST_NUMBER_ONLY the first argument receives the device count; LIST_BY_INDEX asks for the
   serial of device index (first argument) and fails, as no index is valid. */
FT_STATUS IV_ListDevices(void *arg1, void *arg2, unsigned int flags)
{
    (void)arg2;
    if (flags & LIST_NUMBER_ONLY) {
        if (arg1 == NULL) {
            return FT_INVALID_PARAMETER;
        }
        *(void **)arg1 = 0;
        return FT_OK;
    }
    if (flags & LIST_BY_INDEX) {
        return FT_DEVICE_NOT_FOUND;
    }
    return FT_INVALID_PARAMETER;
}

FT_STATUS IV_Open(unsigned int index, void **handle)
{
    (void)index;
    *handle = NULL;
    return FT_DEVICE_NOT_FOUND;
}

/* Every call on a handle fails: no handle is ever handed out. */
FT_STATUS IV_Close(void *h) { (void)h; return FT_INVALID_HANDLE; }
FT_STATUS IV_GetModemStatus(void *h, unsigned int *status) { (void)h; *status = 0; return FT_INVALID_HANDLE; }
FT_STATUS IV_GetQueueStatus(void *h, unsigned int *rx) { (void)h; *rx = 0; return FT_INVALID_HANDLE; }
FT_STATUS IV_Purge(void *h, unsigned int mask) { (void)h; (void)mask; return FT_INVALID_HANDLE; }
FT_STATUS IV_Read(void *h, void *buf, unsigned int n, unsigned int *read) { (void)h; (void)buf; (void)n; *read = 0; return FT_INVALID_HANDLE; }
FT_STATUS IV_Write(void *h, const void *buf, unsigned int n, unsigned int *written) { (void)h; (void)buf; (void)n; *written = 0; return FT_INVALID_HANDLE; }
FT_STATUS IV_ResetDevice(void *h) { (void)h; return FT_INVALID_HANDLE; }
FT_STATUS IV_SetBaudRate(void *h, unsigned int baud) { (void)h; (void)baud; return FT_INVALID_HANDLE; }
FT_STATUS IV_SetDtr(void *h) { (void)h; return FT_INVALID_HANDLE; }
FT_STATUS IV_ClrDtr(void *h) { (void)h; return FT_INVALID_HANDLE; }
FT_STATUS IV_SetRts(void *h) { (void)h; return FT_INVALID_HANDLE; }
FT_STATUS IV_ClrRts(void *h) { (void)h; return FT_INVALID_HANDLE; }
FT_STATUS IV_SetFlowControl(void *h, unsigned short flow, unsigned char xon, unsigned char xoff) { (void)h; (void)flow; (void)xon; (void)xoff; return FT_INVALID_HANDLE; }
FT_STATUS IV_SetLatencyTimer(void *h, unsigned char latency) { (void)h; (void)latency; return FT_INVALID_HANDLE; }
FT_STATUS IV_SetTimeouts(void *h, unsigned int rd, unsigned int wr) { (void)h; (void)rd; (void)wr; return FT_INVALID_HANDLE; }
