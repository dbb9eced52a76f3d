/* Stand-in for the Windows Kernel32 functions the programs import: console control handlers on POSIX signals, LoadLibrary/FreeLibrary on dlopen, SetThreadExecutionState. */
#include <dlfcn.h>
#include <pthread.h>
#include <signal.h>
#include <unistd.h>

#define CTRL_C_EVENT 0
#define CTRL_CLOSE_EVENT 2
#define CTRL_SHUTDOWN_EVENT 6
#define MAX_HANDLERS 16

typedef int (*HandlerRoutine)(unsigned int ctrlType);

static HandlerRoutine handlers[MAX_HANDLERS];
static int handlerCount;
static int signalPipe[2] = { -1, -1 };
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void on_signal(int sig)
{
    unsigned char s = (unsigned char)sig;
    if (write(signalPipe[1], &s, 1) < 0) {
        _exit(128 + sig);
    }
}

/* Runs the handlers, last registered first, on a thread of its own (not in signal context). If
   none of them returns TRUE the process ends the way the signal would have ended it. */
static void *dispatch(void *arg)
{
    unsigned char s;
    (void)arg;
    while (read(signalPipe[0], &s, 1) == 1) {
        unsigned int ctrl = s == SIGINT ? CTRL_C_EVENT : (s == SIGHUP ? CTRL_CLOSE_EVENT : CTRL_SHUTDOWN_EVENT);
        int handled = 0;
        int i;
        pthread_mutex_lock(&lock);
        i = handlerCount;
        pthread_mutex_unlock(&lock);
        while (!handled && --i >= 0) {
            handled = handlers[i](ctrl);
        }
        if (!handled) {
            signal(s, SIG_DFL);
            raise(s);
        }
    }
    return 0;
}

int SetConsoleCtrlHandler(HandlerRoutine handler, int add)
{
    int i;
    int ok = 0;
    if (handler == 0) {
        return 1;
    }
    pthread_mutex_lock(&lock);
    if (signalPipe[0] < 0) {
        pthread_t thread;
        if (pipe(signalPipe) == 0 && pthread_create(&thread, 0, dispatch, 0) == 0) {
            pthread_detach(thread);
            signal(SIGINT, on_signal);
            signal(SIGHUP, on_signal);
            signal(SIGTERM, on_signal);
        }
    }
    if (add) {
        if (handlerCount < MAX_HANDLERS) {
            handlers[handlerCount++] = handler;
            ok = 1;
        }
    } else {
        for (i = handlerCount - 1; i >= 0 && !ok; i--) {
            if (handlers[i] == handler) {
                for (; i < handlerCount - 1; i++) {
                    handlers[i] = handlers[i + 1];
                }
                handlerCount--;
                ok = 1;
            }
        }
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

void *LoadLibrary(const char *name)
{
    return dlopen(name, RTLD_NOW);
}

int FreeLibrary(void *module)
{
    return module != 0 && dlclose(module) == 0;
}

/* The programs only ask the system to stay awake; the previous state is returned as on Windows. */
unsigned int SetThreadExecutionState(unsigned int flags)
{
    static unsigned int state = 0x80000000u;
    unsigned int previous = state;
    if (flags & 0x80000000u) {
        state = flags;
    }
    return previous;
}
