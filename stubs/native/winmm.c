/* Stand-in for the Windows multimedia timer API (winmm): timeBeginPeriod/timeEndPeriod; Linux timers need no raised resolution, so only the requests are counted. */
#define TIMERR_NOERROR 0
#define TIMERR_NOCANDO 97

static int requests;

unsigned int timeBeginPeriod(unsigned int period)
{
    if (period == 0) {
        return TIMERR_NOCANDO;
    }
    __sync_fetch_and_add(&requests, 1);
    return TIMERR_NOERROR;
}

unsigned int timeEndPeriod(unsigned int period)
{
    if (period == 0 || requests == 0) {
        return TIMERR_NOCANDO;
    }
    __sync_fetch_and_sub(&requests, 1);
    return TIMERR_NOERROR;
}
