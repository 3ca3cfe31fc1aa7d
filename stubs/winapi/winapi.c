/*
 * Stand-in for the Windows API functions (winmm, kernel32) that the program's own code calls by
 * P/Invoke. Built with gcc as libwinapi.so; Mono maps the Windows DLL names to it through the
 * dllmap entries of <Assembly>.dll.config. Each function does the real work on Linux.
 */
#include <dlfcn.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

/* ---- winmm: multimedia timer ---- */

typedef void (*TimeProc)(uint32_t id, uint32_t msg, int32_t user, int32_t dw1, int32_t dw2);

typedef struct {
    uint32_t min, max;
} TIMECAPS;

#define MAX_TIMERS 64
#define TIME_PERIODIC 1

typedef struct {
    int used;
    volatile int stop;
    uint32_t delay;
    uint32_t periodic;
    int32_t user;
    TimeProc proc;
    pthread_t thread;
} Timer;

static Timer timers[MAX_TIMERS];
static pthread_mutex_t timer_lock = PTHREAD_MUTEX_INITIALIZER;

int timeGetDevCaps(TIMECAPS *caps, int size)
{
    (void)size;
    caps->min = 1;
    caps->max = 1000000;
    return 0;
}

int timeBeginPeriod(uint32_t period) { (void)period; return 0; }
int timeEndPeriod(uint32_t period) { (void)period; return 0; }

static void add_ms(struct timespec *t, uint32_t ms)
{
    t->tv_sec += ms / 1000;
    t->tv_nsec += (long)(ms % 1000) * 1000000L;
    if (t->tv_nsec >= 1000000000L) { t->tv_sec++; t->tv_nsec -= 1000000000L; }
}

static void *timer_thread(void *arg)
{
    Timer *t = (Timer *)arg;
    uint32_t id = (uint32_t)(t - timers) + 1;
    struct timespec next, now;
    clock_gettime(CLOCK_MONOTONIC, &next);
    while (!t->stop) {
        add_ms(&next, t->delay);
        clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &next, NULL);
        if (t->stop) break;
        t->proc(id, 0, t->user, 0, 0);
        if (!t->periodic) break;
        /* A tick that ran late does not pile up: the next one is due a period from now. */
        clock_gettime(CLOCK_MONOTONIC, &now);
        if (now.tv_sec > next.tv_sec || (now.tv_sec == next.tv_sec && now.tv_nsec > next.tv_nsec))
            next = now;
    }
    return NULL;
}

int timeSetEvent(uint32_t delay, uint32_t resolution, TimeProc proc, int32_t user, uint32_t event)
{
    (void)resolution;
    if (proc == NULL || delay == 0) return 0;
    pthread_mutex_lock(&timer_lock);
    int i;
    for (i = 0; i < MAX_TIMERS && timers[i].used; i++) ;
    if (i == MAX_TIMERS) { pthread_mutex_unlock(&timer_lock); return 0; }
    Timer *t = &timers[i];
    t->used = 1; t->stop = 0; t->delay = delay; t->user = user; t->proc = proc;
    t->periodic = event & TIME_PERIODIC;
    if (pthread_create(&t->thread, NULL, timer_thread, t) != 0) { t->used = 0; i = -1; }
    pthread_mutex_unlock(&timer_lock);
    return i + 1;
}

int timeKillEvent(int id)
{
    if (id < 1 || id > MAX_TIMERS) return 97; /* MMSYSERR_INVALPARAM */
    Timer *t = &timers[id - 1];
    pthread_mutex_lock(&timer_lock);
    if (!t->used) { pthread_mutex_unlock(&timer_lock); return 97; }
    t->stop = 1;
    pthread_t thread = t->thread;
    pthread_mutex_unlock(&timer_lock);
    /* Killed from its own callback: the thread ends by itself after the callback returns. */
    if (pthread_equal(thread, pthread_self())) pthread_detach(thread);
    else pthread_join(thread, NULL);
    t->used = 0;
    return 0;
}

/* ---- kernel32: dynamic libraries ---- */

void *LoadLibrary(const char *name) { return dlopen(name, RTLD_NOW); }
void *GetProcAddress(void *module, const char *name) { return module ? dlsym(module, name) : NULL; }
int FreeLibrary(void *module) { return module && dlclose(module) == 0; }
int GetLastError(void) { return errno; }

/* ---- kernel32: clock and sleep ---- */

uint32_t GetTickCount(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint32_t)(ts.tv_sec * 1000u + ts.tv_nsec / 1000000);
}

void Sleep(uint32_t ms)
{
    struct timespec ts = { ms / 1000, (long)(ms % 1000) * 1000000L };
    nanosleep(&ts, NULL);
}
