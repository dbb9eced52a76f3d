/* Stand-in for the instrument maker's method converter DLL (GarteniaMethodDll): hands the Thrift-binary method (MT) on unchanged as the device method (M) that the simulated instrument (USBDriverDummy) reads. */
#include <string.h>

/* RecvStart holds RecvCount bytes of the method; ResStart has room for 2 * RecvCount bytes; ResCount gets the bytes written (0 = failed). */
void CreateComArray_Stream(int RecvCount, const unsigned char *RecvStart, int *ResCount, unsigned char *ResStart)
{
    if (ResCount == 0)
    {
        return;
    }
    if (RecvCount <= 0 || RecvStart == 0 || ResStart == 0)
    {
        *ResCount = 0;
        return;
    }
    memcpy(ResStart, RecvStart, (size_t)RecvCount);
    *ResCount = RecvCount;
}
