/*
 * Stand-in for the native side of 003 NcEditor (NcEditor.Native.dll): the host editor's C runtime and
 * Win32 calls that managed code makes, its message target, the post-processing doers and the laser
 * library. Built with gcc as libnceditor.so and mapped by the dllmap of NcEditor.dll.config. It serves
 * only what managed code calls:
 *  - new/delete/FreeMemory, _time64, GetLocalTime, and GetTickCount, Sleep through libwinapi.so;
 *  - SendTargetMessage records the message and returns 0 (the editor's answer, e.g. the look-ahead time),
 *    LastTargetMessage reads the record back for the tests;
 *  - the doers pass commands through: PutCommand copies CommandHeader.Size bytes, GetCommand returns them
 *    in order, ClearDoer empties the queue; the cutting algorithms are not rebuilt. Every doer (scan
 *    cutting, frog leaping, over-arris, focus leaping, time offsetting, tube cut-off, Z planning) and the
 *    quadrant-error compensator, which corrects nothing (zero correction), are such queues;
 *  - a simulated laser holding its values by name (serial or Ethernet);
 *  - a simulated Au3tech height controller holding its values by parameter ID, its connect state and the
 *    last key code sent to it; it knows no command IDs, so a command changes nothing.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

/* ---- C runtime and Win32 ---- */

void *new(uint32_t size) { return calloc(1, size ? size : 1); }
void delete(void *p) { free(p); }
void FreeMemory(void *p) { free(p); }

int64_t _time64(int64_t *t)
{
    int64_t now = (int64_t)time(NULL);
    if (t) *t = now;
    return now;
}

typedef struct { uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds; } SYSTEMTIME;

void GetLocalTime(SYSTEMTIME *st)
{
    struct timespec ts;
    struct tm tm;
    clock_gettime(CLOCK_REALTIME, &ts);
    localtime_r(&ts.tv_sec, &tm);
    st->wYear = tm.tm_year + 1900; st->wMonth = tm.tm_mon + 1; st->wDayOfWeek = tm.tm_wday; st->wDay = tm.tm_mday;
    st->wHour = tm.tm_hour; st->wMinute = tm.tm_min; st->wSecond = tm.tm_sec; st->wMilliseconds = ts.tv_nsec / 1000000;
}

/* GetTickCount and Sleep come from the Windows-API stand-in libwinapi.so, which this library links. */

/* ---- the editor's message target: the last message sent ---- */

static uint32_t last_message;
static uintptr_t last_wparam;
static int message_count;
static char last_name[256], last_code[256];

int SendTargetMessage(uint32_t target, uint32_t message, uintptr_t wparam, intptr_t lparam)
{
    (void)target;
    last_message = message; last_wparam = wparam;
    message_count++;
    /* A named command (0x8411) names its target and control code by strings the caller frees after the call. */
    if (message == 0x8411) {
        snprintf(last_name, sizeof last_name, "%s", (const char *)wparam);
        snprintf(last_code, sizeof last_code, "%s", (const char *)lparam);
    }
    return 0;
}

/* For the tests: the last message, its wParam and a named command's strings; returns the count of messages. */
int LastTargetMessage(uint32_t *message, uintptr_t *wparam, const char **name, const char **code)
{
    *message = last_message; *wparam = last_wparam; *name = last_name; *code = last_code;
    return message_count;
}

/* ---- doers: a command queue in the doer's first slot (the C++ vtable's place) ---- */

typedef struct { uint16_t CommandType, Size; } CommandHeader;
typedef struct Node { struct Node *next; CommandHeader cmd; } Node;
typedef struct { pthread_mutex_t lock; Node *head, *tail; } Queue;

#define DOER_QUEUE(doer) (*(Queue **)(doer))
#define DOER_STATE(doer) (*(int32_t *)((char *)(doer) + 12))

void ConstructDoer(void *doer)
{
    Queue *q = calloc(1, sizeof(Queue));
    pthread_mutex_init(&q->lock, NULL);
    DOER_QUEUE(doer) = q;
}

void ClearDoer(void *doer)
{
    Queue *q = DOER_QUEUE(doer);
    pthread_mutex_lock(&q->lock);
    while (q->head) { Node *n = q->head; q->head = n->next; free(n); }
    q->tail = NULL;
    pthread_mutex_unlock(&q->lock);
    DOER_STATE(doer) = 0;
}

void DestructDoer(void *doer)
{
    Queue *q = DOER_QUEUE(doer);
    ClearDoer(doer);
    pthread_mutex_destroy(&q->lock);
    free(q);
    DOER_QUEUE(doer) = NULL;
}

/* The running state the algorithms keep (and the follow memory of over-arris) goes back to the start. */
void ResetDoer(void *doer) { DOER_STATE(doer) = 0; }

int PutCommand(void *doer, const CommandHeader *cmd)
{
    if (cmd->Size < sizeof(CommandHeader)) return 0;
    Node *n = malloc(sizeof(Node) - sizeof(CommandHeader) + cmd->Size);
    if (!n) return 0;
    n->next = NULL;
    memcpy(&n->cmd, cmd, cmd->Size);
    Queue *q = DOER_QUEUE(doer);
    pthread_mutex_lock(&q->lock);
    if (q->tail) q->tail->next = n; else q->head = n;
    q->tail = n;
    pthread_mutex_unlock(&q->lock);
    return 1;
}

int GetCommand(void *doer, CommandHeader *cmd)
{
    Queue *q = DOER_QUEUE(doer);
    pthread_mutex_lock(&q->lock);
    Node *n = q->head;
    if (n) { q->head = n->next; if (!q->head) q->tail = NULL; }
    pthread_mutex_unlock(&q->lock);
    if (!n) return 0;
    memcpy(cmd, &n->cmd, n->cmd.Size);
    free(n);
    return 1;
}

/* ---- the laser: values by name ---- */

#define MAX_VALUES 32
typedef struct { char name[32]; double value; } Value;
typedef struct Laser { struct Laser *next; int type, ethernet; int count; Value values[MAX_VALUES]; } Laser;

static Laser *lasers;
static pthread_mutex_t laser_lock = PTHREAD_MUTEX_INITIALIZER;

void *CreateRS232(const char *port, const char *type)
{
    Laser *l = calloc(1, sizeof(Laser));
    l->type = atoi(type);
    l->ethernet = strcmp(port, "Ethernet") == 0;
    pthread_mutex_lock(&laser_lock);
    l->next = lasers; lasers = l;
    pthread_mutex_unlock(&laser_lock);
    return l;
}

void ReleaseRS232(Laser *l)
{
    pthread_mutex_lock(&laser_lock);
    for (Laser **p = &lasers; *p; p = &(*p)->next)
        if (*p == l) { *p = l->next; break; }
    pthread_mutex_unlock(&laser_lock);
    free(l);
}

static Value *find(Laser *l, const char *name, int create)
{
    for (int i = 0; i < l->count; i++)
        if (strcmp(l->values[i].name, name) == 0) return &l->values[i];
    if (!create || l->count == MAX_VALUES) return NULL;
    Value *v = &l->values[l->count++];
    strncpy(v->name, name, sizeof(v->name) - 1);
    return v;
}

/* A value never set reads 0 (no error, no emission). */
int RS232GetParameter(Laser *l, const char *name, double *value)
{
    pthread_mutex_lock(&laser_lock);
    Value *v = find(l, name, 0);
    *value = v ? v->value : 0;
    pthread_mutex_unlock(&laser_lock);
    return 1;
}

int RS232SetParameter(Laser *l, const char *name, const double *value)
{
    pthread_mutex_lock(&laser_lock);
    Value *v = find(l, name, 1);
    if (v) v->value = *value;
    pthread_mutex_unlock(&laser_lock);
    return v != NULL;
}

static Laser *ethernet_laser(void)
{
    Laser *l;
    for (l = lasers; l && !l->ethernet; l = l->next) ;
    return l;
}

int IsEthernetLaserEnabled(void) { return ethernet_laser() != NULL; }

int GetEthernetLaserType(void)
{
    Laser *l = ethernet_laser();
    return l ? l->type : -1;
}

int SetEthernetLaserCurrent(int type, int current)
{
    Laser *l = ethernet_laser();
    if (!l || l->type != type) return 0;
    double value = current;
    return RS232SetParameter(l, "CurrentSetpoint", &value);
}

/* Closing the laser of a type switches its emission to the given state; the simulated laser has no
 * control board of its own, so closing the board changes nothing. */
void laserClose(int type, int emission)
{
    double value = emission ? 1 : 0;
    for (Laser *l = lasers; l; l = l->next)
        if (l->type == type) RS232SetParameter(l, "Emission", &value);
}

void boardClose(int type, int board) { (void)type; (void)board; }

/* ---- the Au3tech height controller: values by parameter ID ---- */

#define AU3TECH_VALUES 64
typedef struct { int connected, last_key, count; int ids[AU3TECH_VALUES]; double values[AU3TECH_VALUES]; } Au3tech;

void *Au3techCreate(const char *config_file) { (void)config_file; return calloc(1, sizeof(Au3tech)); }
void Au3techDestroy(Au3tech *a) { free(a); }
int Au3techIsConnected(Au3tech *a) { return a->connected; }
void Au3techConnect(Au3tech *a) { a->connected = 1; }
void Au3techSendKey(Au3tech *a, int key) { a->last_key = key; }
int Au3techGetLastKey(Au3tech *a) { return a->last_key; }
void Au3techSendCommand(Au3tech *a, int id) { (void)a; (void)id; }

/* A value never set reads 0. */
double Au3techGetValue(Au3tech *a, int id)
{
    for (int i = 0; i < a->count; i++)
        if (a->ids[i] == id) return a->values[i];
    return 0;
}

int Au3techSetValue(Au3tech *a, int id, double value)
{
    int i;
    for (i = 0; i < a->count && a->ids[i] != id; i++) ;
    if (i == AU3TECH_VALUES) return 0;
    if (i == a->count) { a->ids[i] = id; a->count++; }
    a->values[i] = value;
    return 1;
}
