/*
 * Stand-in for the motion card: the adapter library that 008's NativeMethods calls (DeviceAdapter.dll)
 * together with the board simulator it opens, built with gcc as libdeviceadapter.so and mapped by the
 * dllmap of Bravevia.MotionControl.Core.dll.config. It is a simulation board: it answers the Fnap
 * commands by name, hands out the FIFOs and shared memory the kernel binds, and runs a cycle thread
 * that moves what the kernel writes into the down FIFOs to the up FIFOs, drives the channel states
 * and keeps the axis positions, ports and counters. Licence calls always refuse, no licence time is
 * left and the OEM limit is on.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

/* ---- layouts shared with Bravevia.MotionControl.Core (Fnap.cs, Commands.cs, Bitset.cs) ---- */

typedef struct { int32_t Size, OutSize; char Component[24]; char Command[32]; } FnapHeader;
typedef struct { int64_t bits[4]; } Bitset;
typedef struct { int32_t Pulse128; double PhysicalDisplacement; } AxisMotion;

#define AXIS_SIGNATURE 1382498918
#define AXIS_CAPACITY (32 * 1024)
typedef struct { int32_t Signature, DataSize, WriteIndex, ReadIndex; AxisMotion Data[AXIS_CAPACITY]; } AxisRing;

#define CHANNEL_SIGNATURE 0x4F464946
#define CHANNEL_DATA (64 * 1024)
typedef struct { int32_t Signature, DataSize, WriteIndex, ReadIndex; uint8_t Data[CHANNEL_DATA]; } ChannelRing;

typedef struct { uint16_t CommandType, Size; } CommandHeader;
enum { CmdBegin = 20, CmdDown, CmdUp, CmdDownAndUp, CmdEnd, CmdDelay, CmdPort, CmdPauseState, CmdPauseNoUpDown,
       CmdString, CmdSynNo, CmdWorkCoorNo, CmdMessage, CmdRawInt, CmdFilePositionNce, CmdFilePositionG };
typedef struct { CommandHeader Header; int32_t State, Prompt, ExtInfo; } CommandState;
typedef struct { CommandHeader Header; int32_t Time; } CommandDelay;
typedef struct { CommandHeader Header; int32_t EndType; } CommandEnd;                       /* EndType 0: NormalEnd */
typedef struct { CommandHeader Header; int32_t PlcAddress, Value; } CommandPort;
typedef struct { CommandHeader Header; int32_t PlcAddress, TimeOut; } CommandSyn;
typedef struct { CommandHeader Header; int32_t PauseState; } CommandPauseState;
enum { PauseStop = 0, PauseUp = 1 };                                                           /* PauseStateType */

enum { Invalid = 0, Idle, Pausing, Lock, Estop, Braking, Cranking, Running, Rising, Falling };  /* ChannelState */
enum { PromptNone = 0, RunNormal = 2, RunContinue = 3, RunSimulation = 4, StopNormal = 5, PauseOnSbl = 12, PauseOnFeedHold = 13,
       PauseOnZeroFrp = 14, LockOutOfLimit = 15, LockWPTimeOut = 17 };                        /* PromptType */
enum { FifoNormal = 0, FifoPause, FifoJiggle, FifoCount };                                    /* ShareDownFifoType */
enum { ResChannel = 0, ResAxis };                                                              /* ResourceType */

/* ---- the simulated board ---- */

#define MAX_ITEMS 32
#define CYCLE_US 1000
#define MAX_PPC 4000

typedef struct {
    char name[24]; int index, configured;
    AxisRing *up, *down[FifoCount];
    int32_t pulseShare;
    uint8_t checkLimit; int64_t lower128, upper128, pos128;
} Axis;

typedef struct {
    char name[24]; int index, configured;
    ChannelRing *down[FifoCount], *up;
    int32_t handwheelGearFrpTime;
    int naxes, axes[16];
    int32_t state, prompt, ext;
    int32_t userFrpTime, g00FrpTime; double frpCredit;
    uint8_t singleBlock;
    int delayCycles;            /* remaining cycles of a Delay command */
    int synCycles, synAddress;  /* remaining cycles of a SynNo wait, or -1 */
    uint8_t pauseUpDown;        /* FnapSetPauseOption: a feed hold asks the kernel to lift an axis */
    uint8_t lifted, resuming;   /* a lift was asked for; Continue waits for the lowering to end */
} Channel;

typedef struct { char name[24]; Bitset *value, *filter; Bitset polarity, testMap, testMask; uint32_t address[32];
                 Bitset pins, shown; int atRest; } InPort;
typedef struct { char name[24]; Bitset *value; uint32_t address[32]; } OutPort;
typedef struct { char name[36]; int32_t *cell; } Cell;  /* counters, hand wheel, analog ports, feedback */

typedef struct {
    pthread_mutex_t lock;
    pthread_t thread; volatile int running;
    char serial[40];
    uint32_t interrupts;
    Axis axes[MAX_ITEMS]; int naxes;
    Channel channels[MAX_ITEMS]; int nchannels;
    InPort inputs[MAX_ITEMS]; int ninputs;
    OutPort outputs[MAX_ITEMS]; int noutputs;
    Cell cells[MAX_ITEMS * 4]; int ncells;
    struct Extras *extras;  /* tool libraries, synchronous axes, feedback counters */
} Device;

static void extras_frame(Device *d, Channel *c, Axis **axes, const AxisMotion *frame);  /* tool libraries, synchronous axes, feedback: below */
static void extras_cycle(Device *d);
static void packets_cycle(Device *d);  /* packet FIFOs: below */
static void uart_cycle(Device *d);  /* the UART: below */

typedef void (*LogMessageEvent)(int id, int level, const char *text, int type);

static void *alloc(size_t size) { return calloc(1, size); }  /* kept for the life of the process */

static int is(const FnapHeader *h, const char *command) { return strncmp(h->Command, command, sizeof h->Command) == 0; }

static Axis *axis_by_name(Device *d, const char *name, int create)
{
    for (int i = 0; i < d->naxes; i++)
        if (strncmp(d->axes[i].name, name, 23) == 0) return &d->axes[i];
    if (!create || d->naxes == MAX_ITEMS) return NULL;
    Axis *a = &d->axes[d->naxes++];
    strncpy(a->name, name, 23);
    a->index = -1;
    return a;
}

static Axis *axis_by_index(Device *d, int index)
{
    for (int i = 0; i < d->naxes; i++)
        if (d->axes[i].index == index) return &d->axes[i];
    return NULL;
}

static Channel *channel_by_name(Device *d, const char *name, int create)
{
    for (int i = 0; i < d->nchannels; i++)
        if (strncmp(d->channels[i].name, name, 23) == 0) return &d->channels[i];
    if (!create || d->nchannels == MAX_ITEMS) return NULL;
    Channel *c = &d->channels[d->nchannels++];
    strncpy(c->name, name, 23);
    c->state = Invalid;
    c->userFrpTime = c->g00FrpTime = -1;
    c->synAddress = -1;
    return c;
}

static int32_t *cell(Device *d, const char *name)
{
    for (int i = 0; i < d->ncells; i++)
        if (strncmp(d->cells[i].name, name, 35) == 0) return d->cells[i].cell;
    if (d->ncells == MAX_ITEMS * 4) return NULL;
    Cell *c = &d->cells[d->ncells++];
    strncpy(c->name, name, 35);
    c->cell = alloc(64);
    return c->cell;
}

/* ---- FIFOs ---- */

static AxisRing *axis_ring(void)
{
    AxisRing *r = alloc(sizeof(AxisRing));
    r->Signature = AXIS_SIGNATURE;
    r->DataSize = AXIS_CAPACITY * (int)sizeof(AxisMotion);
    return r;
}

static int axis_read(AxisRing *r, AxisMotion *m)
{
    int read = r->ReadIndex, write = __atomic_load_n(&r->WriteIndex, __ATOMIC_ACQUIRE);
    if (read == write) return 0;
    *m = r->Data[read];
    __atomic_store_n(&r->ReadIndex, (read + 1) % AXIS_CAPACITY, __ATOMIC_RELEASE);
    return 1;
}

static int axis_write(AxisRing *r, const AxisMotion *m)
{
    int write = r->WriteIndex, read = __atomic_load_n(&r->ReadIndex, __ATOMIC_ACQUIRE);
    if ((write + 1) % AXIS_CAPACITY == read) return 0;
    r->Data[write] = *m;
    __atomic_store_n(&r->WriteIndex, (write + 1) % AXIS_CAPACITY, __ATOMIC_RELEASE);
    return 1;
}

static ChannelRing *channel_ring(void)
{
    ChannelRing *r = alloc(sizeof(ChannelRing));
    r->Signature = CHANNEL_SIGNATURE;
    r->DataSize = CHANNEL_DATA;
    return r;
}

static int ring_count(ChannelRing *r)
{
    int write = __atomic_load_n(&r->WriteIndex, __ATOMIC_ACQUIRE), read = __atomic_load_n(&r->ReadIndex, __ATOMIC_ACQUIRE);
    return (write - read + CHANNEL_DATA) % CHANNEL_DATA;
}

static void ring_copy(ChannelRing *r, int index, uint8_t *local, int length, int toRing)
{
    for (int i = 0; i < length; i++) {
        int offset = (index + i) % CHANNEL_DATA;
        if (toRing) r->Data[offset] = local[i]; else local[i] = r->Data[offset];
    }
}

/* Copies the next command into buffer without taking it; returns its size or 0. */
static int ring_peek(ChannelRing *r, uint8_t *buffer, int size)
{
    if (ring_count(r) < (int)sizeof(CommandHeader)) return 0;
    CommandHeader h;
    ring_copy(r, r->ReadIndex, (uint8_t *)&h, sizeof h, 0);
    if (h.Size < sizeof h || h.Size > size) return 0;
    ring_copy(r, r->ReadIndex, buffer, h.Size, 0);
    return h.Size;
}

static void ring_take(ChannelRing *r, int size)
{
    __atomic_store_n(&r->ReadIndex, (r->ReadIndex + size) % CHANNEL_DATA, __ATOMIC_RELEASE);
}

static int ring_write(ChannelRing *r, const void *command)
{
    int size = ((const CommandHeader *)command)->Size;
    if (CHANNEL_DATA - 1 - ring_count(r) < size) return 0;
    int write = r->WriteIndex;
    ring_copy(r, write, (uint8_t *)command, size, 1);
    __atomic_store_n(&r->WriteIndex, (write + size) % CHANNEL_DATA, __ATOMIC_RELEASE);
    return 1;
}

/* ---- the cycle ---- */

static void report_state(Channel *c, int state, int prompt, int ext)
{
    c->state = state; c->prompt = prompt; c->ext = ext;
    CommandState s = { { CmdUp, sizeof(CommandState) }, state, prompt, ext };
    ring_write(c->up, &s);
}

static int bit(const Bitset *b, int i) { return (int)((b->bits[i >> 6] >> (i & 63)) & 1); }
static void set_bit(Bitset *b, int i, int v) { if (v) b->bits[i >> 6] |= 1LL << (i & 63); else b->bits[i >> 6] &= ~(1LL << (i & 63)); }

/* Asks the kernel's pause motion to lift the pause axis (PauseUp) or to lower it again (PauseStop). */
static void pause_state(Channel *c, int state)
{
    CommandPauseState p = { { CmdPauseState, sizeof(CommandPauseState) }, state };
    ring_write(c->up, &p);
    c->lifted = state == PauseUp;
    c->resuming = state == PauseStop;
}

/* One motion frame: every axis of the channel takes its displacement from the axis down FIFO. A frame
 * that would leave a soft limit is not moved: the channel locks with LockOutOfLimit and the channel's
 * axis number as extra information. */
static int move_frame(Device *d, Channel *c, int fifo, const uint8_t *command)
{
    AxisMotion frame[16];
    Axis *axes[16];
    for (int j = 0; j < c->naxes; j++) {
        axes[j] = axis_by_index(d, c->axes[j]);
        frame[j].Pulse128 = 0; frame[j].PhysicalDisplacement = 0;
        if (axes[j] && axes[j]->configured) axis_read(axes[j]->down[fifo], &frame[j]);
    }
    for (int j = 0; j < c->naxes; j++) {
        Axis *a = axes[j];
        if (!a) continue;
        int64_t next = a->pos128 + frame[j].Pulse128;
        if (a->checkLimit && frame[j].Pulse128 != 0 && (next < a->lower128 || next > a->upper128)) {
            report_state(c, Lock, LockOutOfLimit, j);
            return 0;
        }
    }
    for (int j = 0; j < c->naxes; j++) {
        Axis *a = axes[j];
        if (!a) continue;
        a->pos128 += frame[j].Pulse128;
        a->pulseShare = (int32_t)((int64_t)frame[j].Pulse128 * 100 / 128);
        axis_write(a->up, &frame[j]);
    }
    extras_frame(d, c, axes, frame);
    ring_write(c->up, command);
    return 1;
}

/* The bit of a port whose PLC address is given: a block's PLC addresses are its byte Address * 8 and up.
 * Returns the bit in the port, or -1. */
static int port_bit(const uint32_t *blocks, int address)
{
    for (int b = 0; b < 32; b++)
        if (address >= (int)blocks[b] * 8 && address < (int)blocks[b] * 8 + 8) return b * 8 + address - (int)blocks[b] * 8;
    return -1;
}

static void set_output(Device *d, int address, int value)
{
    for (int i = 0; i < d->noutputs; i++) {
        int b = port_bit(d->outputs[i].address, address);
        if (b >= 0) { set_bit(d->outputs[i].value, b, value); return; }
    }
}

/* The input pins: a bit reads true when its pin is high with polarity true, or low with polarity false;
 * a tested bit reads its test value. The pins are put at rest (every bit reads false) by the port's
 * first polarity, so a later polarity change inverts the reading of its bit. A bit that the kernel
 * writes into the input memory (an input simulated from the software) moves its pin to give that
 * reading. */
static void set_input_polarity(InPort *p, const Bitset *polarity)
{
    if (!p->atRest)
        for (int w = 0; w < 4; w++) p->pins.bits[w] = ~polarity->bits[w];
    p->atRest = 1;
    p->polarity = *polarity;
}

static void update_input(InPort *p)
{
    for (int w = 0; w < 4; w++) {
        int64_t value = __atomic_load_n(&p->value->bits[w], __ATOMIC_ACQUIRE);
        int64_t written = value ^ p->shown.bits[w], polarity = p->polarity.bits[w], mask = p->testMask.bits[w];
        p->pins.bits[w] = (p->pins.bits[w] & ~written) | (~(value ^ polarity) & written);
        int64_t next = (~(p->pins.bits[w] ^ polarity) & mask) | (p->testMap.bits[w] & ~mask);
        if (__atomic_compare_exchange_n(&p->value->bits[w], &value, next, 0, __ATOMIC_ACQ_REL, __ATOMIC_ACQUIRE))
            p->shown.bits[w] = next;
    }
    *p->filter = *p->value;
}

static int input(Device *d, int address)
{
    for (int i = 0; i < d->ninputs; i++) {
        int b = port_bit(d->inputs[i].address, address);
        if (b >= 0) return bit(d->inputs[i].value, b);
    }
    return 0;
}

/* Takes commands from one down FIFO until one motion frame has been moved or the FIFO is empty. */
static void run_fifo(Device *d, Channel *c, int fifo)
{
    uint8_t command[512];
    ChannelRing *r = c->down[fifo];
    for (;;) {
        if (fifo == FifoNormal && c->delayCycles > 0) { c->delayCycles--; return; }
        if (fifo == FifoNormal && c->synAddress >= 0) {
            if (input(d, c->synAddress)) c->synAddress = -1;
            else if (--c->synCycles > 0) return;
            else { c->synAddress = -1; report_state(c, Lock, LockWPTimeOut, 0); return; }
        }
        int size = ring_peek(r, command, sizeof command);
        if (size == 0) return;
        CommandHeader *h = (CommandHeader *)command;
        if (h->CommandType == CmdDown) {
            if (!move_frame(d, c, fifo, command)) return;
            ring_take(r, size);
            return;
        }
        ring_take(r, size);
        switch (h->CommandType) {
        case CmdBegin:
            if (c->state == Idle) report_state(c, Running, RunNormal, 0);
            break;
        case CmdEnd:
            if (fifo == FifoNormal && c->state == Running) {
                ring_write(c->up, command);
                /* a run that ended on an error is no normal stop: the kernel's leave stops the channel */
                if (((CommandEnd *)command)->EndType == 0) report_state(c, Idle, StopNormal, 0);
                continue;
            }
            break;
        case CmdDelay:
            c->delayCycles = ((CommandDelay *)command)->Time * 1000 / CYCLE_US;
            break;
        case CmdPort:
            set_output(d, ((CommandPort *)command)->PlcAddress, ((CommandPort *)command)->Value);
            break;
        case CmdSynNo:
            if (((CommandSyn *)command)->TimeOut > 0) {
                c->synAddress = ((CommandSyn *)command)->PlcAddress;
                c->synCycles = ((CommandSyn *)command)->TimeOut * 1000 / CYCLE_US;
            }
            break;
        case CmdPauseState:
            /* the kernel's pause motion has ended (PauseMotion.SendMotionEnd): after a Continue the
             * program runs on once the axis is down again */
            if (c->resuming) { c->resuming = 0; report_state(c, Running, RunContinue, 0); }
            continue;
        case CmdFilePositionG:
            if (c->singleBlock && c->state == Running) {
                ring_write(c->up, command);
                report_state(c, Pausing, PauseOnSbl, 0);
                return;
            }
            break;
        }
        ring_write(c->up, command);
    }
}

/* Feed override: a normal frame runs when the accumulated override reaches 100 %. */
static int frame_due(Channel *c)
{
    if (c->userFrpTime < 0) return 1;
    c->frpCredit += c->userFrpTime * 100.0 / CYCLE_US;
    if (c->frpCredit < 100) return 0;
    c->frpCredit -= 100;
    return 1;
}

/* The normal FIFO runs when idle or running, and while the channel is locked for a simulation run. */
static int runs_program(const Channel *c)
{
    return c->state == Idle || c->state == Running || (c->state == Lock && c->prompt == RunSimulation);
}

static void cycle(Device *d)
{
    d->interrupts++;
    for (int i = 0; i < d->ninputs; i++) update_input(&d->inputs[i]);
    for (int i = 0; i < d->naxes; i++) d->axes[i].pulseShare = 0;
    for (int i = 0; i < d->nchannels; i++) {
        Channel *c = &d->channels[i];
        if (!c->configured) continue;
        if (runs_program(c) && frame_due(c)) run_fifo(d, c, FifoNormal);
        run_fifo(d, c, FifoPause);
        run_fifo(d, c, FifoJiggle);
    }
    extras_cycle(d);
    packets_cycle(d);
    uart_cycle(d);
}

static void *cycle_thread(void *arg)
{
    Device *d = arg;
    struct timespec next;
    clock_gettime(CLOCK_MONOTONIC, &next);
    while (d->running) {
        next.tv_nsec += CYCLE_US * 1000L;
        if (next.tv_nsec >= 1000000000L) { next.tv_sec++; next.tv_nsec -= 1000000000L; }
        clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &next, NULL);
        pthread_mutex_lock(&d->lock);
        cycle(d);
        pthread_mutex_unlock(&d->lock);
    }
    return NULL;
}

/* ---- Fnap commands ---- */

typedef struct { FnapHeader Header; uint32_t *pInterruptCounterInSW; } FnapConfigureDevice;
typedef struct { FnapHeader Header; uint32_t TestCode; } FnapErrorInfo;
typedef struct { FnapHeader Header; int32_t Resource; uint8_t Index; char ComponentName[16]; } FnapResourceAlloc;
typedef struct { FnapHeader Header; int32_t AssemblyDirection; uint8_t CheckLimit; int64_t LimitLower128, LimitUpper128;
                 int32_t Pulse128PerRound; uint8_t Revolving; void *up, *down, *pause, *jiggle, *curSendPulse; } FnapConfigureAxis;
typedef struct { FnapHeader Header; int32_t nAssembleDir; uint8_t bCheckLimit; int64_t nLimitLower128, nLimitUpper128;
                 uint8_t bRevolving; int32_t m_nIndex; int64_t nPos128; int32_t nAcc128, nVini128, nVmax128; } FnapUpdateAxis;
typedef struct { FnapHeader Header; uint8_t Enable; int64_t Pos128; } FnapSetRefPoint;
typedef struct { FnapHeader Header; int32_t Addr, AssemblyDirection; void *down, *up; } FnapConfigureSynAxis;
typedef struct { FnapHeader Header; int32_t Index; void *normalDown, *pauseDown, *jiggleDown, *normalUp; int32_t *handwheelGearFrpTime; } FnapConfigureChannel;
typedef struct { FnapHeader Header; int32_t NumOfAxis; int32_t AxisIndex[16]; } FnapSetChannelAxes;
typedef struct { FnapHeader Header; int32_t State, Prompt, ExtInfo; } FnapSetState;
typedef struct { FnapHeader Header; uint8_t bSingleBlock, bOptionalStop; } FnapSetSingleBlock;
typedef struct { FnapHeader Header; int32_t nMaxUserFrp100, nFrp100to0Time, nUserFrpTime, nG00FrpTime; } FnapSetFrp;
typedef struct { FnapHeader Header; int32_t DownFifoType; } FnapClearBuffer;
typedef struct { FnapHeader Header; void *pInputPortAddress, *pFilterAddress; } FnapConfigureInputPort;
typedef struct { FnapHeader Header; Bitset Polarity, Accessibility, TestMap, TestMask, BitEnableFilter; uint32_t Address[32]; uint16_t BitInterval[256]; } FnapSetInputPort;
typedef struct { FnapHeader Header; Bitset *pOutputPortAddress; } FnapConfigureOutPort;
typedef struct { FnapHeader Header; Bitset Polarity, Accessibility; uint32_t Address[32]; } FnapSetOutputPort;
typedef struct { FnapHeader Header; uint8_t EnablePause; } FnapSetPauseOption;
typedef struct { FnapHeader Header; void *pointer; } FnapPointer;  /* commands that only return one shared cell */

static int expect(const FnapHeader *h, size_t size)
{
    if ((size_t)h->Size >= size || (size_t)h->OutSize >= size) return 1;
    fprintf(stderr, "device: %s has %d bytes, expected %zu\n", h->Command, h->Size, size);
    return 0;
}

/* ---- tool libraries, synchronous axes and axis feedback ----
 * A wait-pulse tool library (FnapSetWaitPulse) keeps the current tool number in shared memory: while its
 * CW (or CCW) output is on, each rising edge of its Count input turns to the next (or previous) tool of
 * ToolCapacity; a rising edge of its Origin input is tool 1. Port indexes are bits of the first input and
 * output port. A synchronous axis (FnapConfigureSynAxis, component "<channel>#SYNA") takes one frame
 * from its down FIFO with each motion frame of its channel and returns it on its up FIFO. An axis
 * feedback (FnapResourceAlloc of an AxisFeedback, then FnapConfigureAxisFeedback) is the encoder counter
 * of its axis: one count per pulse the axis moves. */

typedef struct { char name[24]; int32_t *current; int32_t capacity, count, origin, cw, ccw; int lastCount, lastOrigin; } ToolLibrary;
typedef struct { char channel[24]; AxisRing *down, *up; } SynAxis;
typedef struct { char name[24]; int axis; int32_t *count; int64_t pulse128; } Feedback;
struct Extras {
    ToolLibrary tools[MAX_ITEMS]; int ntools;
    SynAxis syn[MAX_ITEMS]; int nsyn;
    Feedback feedbacks[MAX_ITEMS]; int nfeedbacks;
};

typedef struct { void *pCurrentTool; int32_t ToolCapacity, CurrentToolNo, InCountIndex, InOriginIndex, OutCWIndex, OutCCWIndex,
                 OriginCWDelay, OriginCCWDelay, CountCWDelay, CountCCWDelay, PreCountDelay; } WaitPulseConfig;
typedef struct { FnapHeader Header; int32_t NumOfToolLibrary; WaitPulseConfig Config[1]; } FnapConfigureWaitPulse;
typedef struct { FnapHeader Header; int32_t *pCount; int32_t Type; } FnapConfigureAxisFeedback;
enum { ResAxisFeedback = 2 };

static int port_bit_value(const Bitset *port, int index) { return index >= 0 && index < 256 && bit(port, index); }

static void extras_frame(Device *d, Channel *c, Axis **axes, const AxisMotion *frame)
{
    struct Extras *x = d->extras;
    if (!x) return;
    for (int i = 0; i < x->nsyn; i++) {
        SynAxis *s = &x->syn[i];
        AxisMotion m;
        if (strncmp(s->channel, c->name, 23) == 0 && axis_read(s->down, &m)) axis_write(s->up, &m);
    }
    for (int i = 0; i < x->nfeedbacks; i++) {
        Feedback *f = &x->feedbacks[i];
        for (int j = 0; j < c->naxes && f->count; j++)
            if (axes[j] && axes[j]->index == f->axis) {
                f->pulse128 += frame[j].Pulse128;
                *f->count = (int32_t)(f->pulse128 >= 0 ? f->pulse128 / 128 : -((-f->pulse128 + 127) / 128));
            }
    }
}

static void extras_cycle(Device *d)
{
    struct Extras *x = d->extras;
    if (!x) return;
    for (int i = 0; i < x->ntools; i++) {
        ToolLibrary *t = &x->tools[i];
        int count = d->ninputs ? port_bit_value(d->inputs[0].value, t->count) : 0;
        int origin = d->ninputs ? port_bit_value(d->inputs[0].value, t->origin) : 0;
        int cw = d->noutputs ? port_bit_value(d->outputs[0].value, t->cw) : 0;
        int ccw = d->noutputs ? port_bit_value(d->outputs[0].value, t->ccw) : 0;
        if (origin && !t->lastOrigin) *t->current = 1;
        else if (count && !t->lastCount && t->capacity > 0) {
            if (cw) *t->current = *t->current % t->capacity + 1;
            else if (ccw) *t->current = (*t->current + t->capacity - 2) % t->capacity + 1;
        }
        t->lastCount = count; t->lastOrigin = origin;
    }
}

static Feedback *feedback_by_name(struct Extras *x, const char *name, int create)
{
    for (int i = 0; i < x->nfeedbacks; i++)
        if (strncmp(x->feedbacks[i].name, name, 23) == 0) return &x->feedbacks[i];
    if (!create || x->nfeedbacks == MAX_ITEMS) return NULL;
    Feedback *f = &x->feedbacks[x->nfeedbacks++];
    strncpy(f->name, name, 23);
    f->axis = -1;
    return f;
}

/* Answers the commands of these parts; -1 for any other command. */
static int extras_execute(Device *d, FnapHeader *h)
{
    int resource = is(h, "FnapResourceAlloc") && h->Size >= (int)sizeof(FnapResourceAlloc) ? ((FnapResourceAlloc *)h)->Resource : -1;
    if (resource != ResAxisFeedback && !is(h, "FnapSetWaitPulse") && !is(h, "FnapConfigureSynAxis") && !is(h, "FnapConfigureAxisFeedback"))
        return -1;
    if (!d->extras) d->extras = alloc(sizeof(struct Extras));
    struct Extras *x = d->extras;
    if (resource == ResAxisFeedback) {
        char name[17] = { 0 };
        memcpy(name, ((FnapResourceAlloc *)h)->ComponentName, 16);
        Feedback *f = feedback_by_name(x, name, 1);
        if (!f) return 0;
        f->axis = ((FnapResourceAlloc *)h)->Index;
        return 1;
    }
    if (is(h, "FnapConfigureAxisFeedback")) {
        Feedback *f = expect(h, sizeof(FnapConfigureAxisFeedback)) ? feedback_by_name(x, h->Component, 1) : NULL;
        if (!f) return 0;
        if (!f->count) f->count = alloc(sizeof(int32_t));
        ((FnapConfigureAxisFeedback *)h)->pCount = f->count;
        return 1;
    }
    if (is(h, "FnapConfigureSynAxis")) {
        if (!expect(h, sizeof(FnapConfigureSynAxis)) || x->nsyn == MAX_ITEMS) return 0;
        SynAxis *s = &x->syn[x->nsyn++];
        strncpy(s->channel, h->Component, 23);
        char *mark = strchr(s->channel, '#');
        if (mark) *mark = 0;
        s->down = axis_ring(); s->up = axis_ring();
        ((FnapConfigureSynAxis *)h)->down = s->down; ((FnapConfigureSynAxis *)h)->up = s->up;
        return 1;
    }
    /* FnapSetWaitPulse: one tool library; an input already on now is no edge */
    FnapConfigureWaitPulse *o = (FnapConfigureWaitPulse *)h;
    if (!expect(h, sizeof(FnapConfigureWaitPulse)) || o->NumOfToolLibrary < 1) return 0;
    ToolLibrary *t = NULL;
    for (int i = 0; i < x->ntools; i++)
        if (strncmp(x->tools[i].name, h->Component, 23) == 0) t = &x->tools[i];
    if (!t) {
        if (x->ntools == MAX_ITEMS) return 0;
        t = &x->tools[x->ntools++];
        strncpy(t->name, h->Component, 23);
        t->current = alloc(sizeof(int32_t));
    }
    WaitPulseConfig *c = &o->Config[0];
    *t->current = c->CurrentToolNo;
    t->capacity = c->ToolCapacity;
    t->count = c->InCountIndex; t->origin = c->InOriginIndex; t->cw = c->OutCWIndex; t->ccw = c->OutCCWIndex;
    t->lastCount = t->lastOrigin = 1;
    c->pCurrentTool = t->current;
    return 1;
}

/* ---- packet FIFOs ----
 * FnapConfigurePacketFifo binds a component's down and up byte rings (the channel FIFO layout; a packet's
 * byte 1 is its length). The board takes the packets written down each cycle; no follower answers them, so
 * nothing comes up. FnapWritePackage (the follower's parameter and table packages) is accepted. The rings are
 * kept by name, for the device that configured them last, as the UART's are. */

typedef struct { FnapHeader Header; ChannelRing *down, *up; } FnapConfigurePacketFifo;
static struct { Device *d; char name[24]; ChannelRing *down, *up; } packetFifos[MAX_ITEMS];
static int npacketFifos;

static int packets_execute(Device *d, FnapHeader *h)
{
    if (is(h, "FnapWritePackage")) return h->Size > (int)sizeof(FnapHeader);
    if (!is(h, "FnapConfigurePacketFifo")) return -1;
    if (!expect(h, sizeof(FnapConfigurePacketFifo))) return 0;
    int i = 0;
    while (i < npacketFifos && strncmp(packetFifos[i].name, h->Component, 23) != 0) i++;
    if (i == npacketFifos) {
        if (i == MAX_ITEMS) return 0;
        strncpy(packetFifos[i].name, h->Component, 23);
        packetFifos[i].down = channel_ring(); packetFifos[i].up = channel_ring();
        __atomic_store_n(&npacketFifos, i + 1, __ATOMIC_RELEASE);
    }
    packetFifos[i].d = d;  /* the device that configures it last owns it, with empty rings */
    packetFifos[i].down->WriteIndex = packetFifos[i].down->ReadIndex = packetFifos[i].up->WriteIndex = packetFifos[i].up->ReadIndex = 0;
    ((FnapConfigurePacketFifo *)h)->down = packetFifos[i].down; ((FnapConfigurePacketFifo *)h)->up = packetFifos[i].up;
    return 1;
}

static void packets_cycle(Device *d)
{
    for (int i = 0, n = __atomic_load_n(&npacketFifos, __ATOMIC_ACQUIRE); i < n; i++)
        if (packetFifos[i].d == d) ring_take(packetFifos[i].down, ring_count(packetFifos[i].down));
}

/* ---- UART (ResourceType 5): the allocation makes a byte ring each way (the layout of 003's RS232 relay:
 * signature, capacity, write and read index, data), FnapConfigureUart hands them out by the resource's
 * name (rings are kept by name, for the device that allocated them last), and each cycle the line is looped
 * back: what the controller sends comes in again. ---- */
#define UART_CAPACITY 480
typedef struct { int32_t Signature, Capacity, WriteIndex, ReadIndex; uint8_t Data[UART_CAPACITY]; } UartRing;
typedef struct { FnapHeader Header; UartRing *pTxFifo, *pRxFifo; } FnapConfigureUart;
typedef struct { Device *device; char name[17]; UartRing *tx, *rx; } Uart;
static Uart uarts[MAX_ITEMS];
static int nuarts;

static UartRing *uart_ring(void)
{
    UartRing *r = alloc(sizeof(UartRing));
    r->Signature = AXIS_SIGNATURE;
    r->Capacity = UART_CAPACITY;
    return r;
}

/* Answers the UART's FnapResourceAlloc and FnapConfigureUart; -1 for any other command. */
static int uart_execute(Device *d, FnapHeader *h)
{
    int allocation = is(h, "FnapResourceAlloc") && h->Size >= (int)sizeof(FnapResourceAlloc) && ((FnapResourceAlloc *)h)->Resource == 5;
    if (!allocation && !is(h, "FnapConfigureUart")) return -1;
    char name[17] = { 0 };
    memcpy(name, allocation ? ((FnapResourceAlloc *)h)->ComponentName : h->Component, 16);
    Uart *u = NULL;
    for (int i = 0; i < nuarts; i++)
        if (strcmp(uarts[i].name, name) == 0) u = &uarts[i];
    if (allocation && !u && nuarts < MAX_ITEMS) {
        u = &uarts[nuarts++];
        memcpy(u->name, name, sizeof name);
        u->tx = uart_ring(); u->rx = uart_ring();
    }
    if (!u || (!allocation && u->device != d)) return 0;
    if (allocation) {  /* the device that allocates it last owns it, with empty rings */
        u->device = d;
        u->tx->WriteIndex = u->tx->ReadIndex = u->rx->WriteIndex = u->rx->ReadIndex = 0;
        return 1;
    }
    if (!expect(h, sizeof(FnapConfigureUart))) return 0;
    ((FnapConfigureUart *)h)->pTxFifo = u->tx; ((FnapConfigureUart *)h)->pRxFifo = u->rx;
    return 1;
}

static void uart_cycle(Device *d)
{
    for (int i = 0; i < nuarts; i++) {
        UartRing *tx = uarts[i].tx, *rx = uarts[i].rx;
        if (uarts[i].device != d) continue;
        for (;;) {
            int read = tx->ReadIndex, write = __atomic_load_n(&tx->WriteIndex, __ATOMIC_ACQUIRE);
            int rxWrite = rx->WriteIndex, rxRead = __atomic_load_n(&rx->ReadIndex, __ATOMIC_ACQUIRE);
            if (read == write || (rxWrite + 1) % UART_CAPACITY == rxRead) break;
            rx->Data[rxWrite] = tx->Data[read];
            __atomic_store_n(&rx->WriteIndex, (rxWrite + 1) % UART_CAPACITY, __ATOMIC_RELEASE);
            __atomic_store_n(&tx->ReadIndex, (read + 1) % UART_CAPACITY, __ATOMIC_RELEASE);
        }
    }
}

static int execute(Device *d, FnapHeader *h)
{
    int uart = uart_execute(d, h);
    if (uart >= 0) return uart;
    int extra = extras_execute(d, h);
    if (extra >= 0) return extra;
    if ((extra = packets_execute(d, h)) >= 0) return extra;
    if (is(h, "FnapConfigureDevice")) { ((FnapConfigureDevice *)h)->pInterruptCounterInSW = &d->interrupts; return 1; }
    if (is(h, "FnapGetErrorInfo")) { ((FnapErrorInfo *)h)->TestCode = 0; return 1; }
    if (is(h, "FnapInitiateDevice")) {
        if (!d->running) { d->running = 1; pthread_create(&d->thread, NULL, cycle_thread, d); }
        return 1;
    }
    if (is(h, "FnapHaltDevice")) return 1;  /* stopped by Close, after the kernel stops writing */
    if (is(h, "FnapApplyConfig")) return 1;
    if (is(h, "FnapResourceAlloc") && expect(h, sizeof(FnapResourceAlloc))) {
        FnapResourceAlloc *r = (FnapResourceAlloc *)h;
        char name[17] = { 0 };
        memcpy(name, r->ComponentName, 16);
        if (r->Resource == ResAxis) axis_by_name(d, name, 1)->index = r->Index;
        else if (r->Resource == ResChannel) channel_by_name(d, name, 1)->index = r->Index;
        return 1;
    }
    if (is(h, "FnapConfigureAxis") && expect(h, sizeof(FnapConfigureAxis))) {
        FnapConfigureAxis *o = (FnapConfigureAxis *)h;
        Axis *a = axis_by_name(d, h->Component, 1);
        if (!a->configured) {
            a->up = axis_ring();
            for (int f = 0; f < FifoCount; f++) a->down[f] = axis_ring();
            a->configured = 1;
        }
        a->checkLimit = o->CheckLimit;
        a->lower128 = o->LimitLower128; a->upper128 = o->LimitUpper128;
        o->up = a->up; o->down = a->down[FifoNormal]; o->pause = a->down[FifoPause]; o->jiggle = a->down[FifoJiggle];
        o->curSendPulse = &a->pulseShare;
        return 1;
    }
    if (is(h, "FnapUpateAxis") && expect(h, sizeof(FnapUpdateAxis))) {
        FnapUpdateAxis *o = (FnapUpdateAxis *)h;
        Axis *a = axis_by_name(d, h->Component, 1);
        a->checkLimit = o->bCheckLimit;
        a->lower128 = o->nLimitLower128; a->upper128 = o->nLimitUpper128;
        a->index = o->m_nIndex; a->pos128 = o->nPos128;
        return 1;
    }
    if (is(h, "FnapSetRefPoint") && expect(h, sizeof(FnapSetRefPoint))) {
        Axis *a = axis_by_name(d, h->Component, 1);
        a->pos128 = ((FnapSetRefPoint *)h)->Pos128;
        return 1;
    }
    if (is(h, "FnapConfigureChannel") && expect(h, sizeof(FnapConfigureChannel))) {
        FnapConfigureChannel *o = (FnapConfigureChannel *)h;
        Channel *c = channel_by_name(d, h->Component, 1);
        if (!c->configured) {
            for (int f = 0; f < FifoCount; f++) c->down[f] = channel_ring();
            c->up = channel_ring();
            c->configured = 1;
        }
        c->index = o->Index;
        o->normalDown = c->down[FifoNormal]; o->pauseDown = c->down[FifoPause]; o->jiggleDown = c->down[FifoJiggle];
        o->normalUp = c->up; o->handwheelGearFrpTime = &c->handwheelGearFrpTime;
        return 1;
    }
    if (is(h, "FnapSetChannelAxes") && expect(h, sizeof(FnapSetChannelAxes))) {
        FnapSetChannelAxes *o = (FnapSetChannelAxes *)h;
        Channel *c = channel_by_name(d, h->Component, 1);
        c->naxes = o->NumOfAxis > 16 ? 16 : o->NumOfAxis;
        memcpy(c->axes, o->AxisIndex, sizeof c->axes);
        return 1;
    }
    if (is(h, "FnapSetState") && expect(h, sizeof(FnapSetState))) {
        FnapSetState *o = (FnapSetState *)h;
        Channel *c = channel_by_name(d, h->Component, 0);
        if (!c) return 0;
        c->state = o->State; c->prompt = o->Prompt; c->ext = o->ExtInfo;
        c->lifted = c->resuming = 0;
        return 1;
    }
    if (is(h, "FnapSetSingleBlock") && expect(h, sizeof(FnapSetSingleBlock))) {
        Channel *c = channel_by_name(d, h->Component, 0);
        if (!c) return 0;
        c->singleBlock = ((FnapSetSingleBlock *)h)->bSingleBlock;
        return 1;
    }
    if (is(h, "FnapSetFrp") && expect(h, sizeof(FnapSetFrp))) {
        Channel *c = channel_by_name(d, h->Component, 0);
        if (!c) return 0;
        c->userFrpTime = ((FnapSetFrp *)h)->nUserFrpTime;
        c->g00FrpTime = ((FnapSetFrp *)h)->nG00FrpTime;
        return 1;
    }
    if (is(h, "FnapPause")) {
        Channel *c = channel_by_name(d, h->Component, 0);
        if (!c) return 0;
        if (c->state == Running) {
            report_state(c, Pausing, PauseOnFeedHold, 0);
            if (c->pauseUpDown) pause_state(c, PauseUp);
        }
        return 1;
    }
    if (is(h, "FnapContinue")) {
        Channel *c = channel_by_name(d, h->Component, 0);
        if (!c) return 0;
        if (c->state == Pausing && c->lifted) pause_state(c, PauseStop);
        else if (c->state == Pausing && !c->resuming) report_state(c, Running, RunContinue, 0);
        return 1;
    }
    if (is(h, "FnapClearBuffer") && expect(h, sizeof(FnapClearBuffer))) {
        Channel *c = channel_by_name(d, h->Component, 0);
        int f = ((FnapClearBuffer *)h)->DownFifoType;
        if (!c || f < 0 || f >= FifoCount || !c->configured) return 0;
        __atomic_store_n(&c->down[f]->ReadIndex, __atomic_load_n(&c->down[f]->WriteIndex, __ATOMIC_ACQUIRE), __ATOMIC_RELEASE);
        for (int j = 0; j < c->naxes; j++) {
            Axis *a = axis_by_index(d, c->axes[j]);
            if (a && a->configured)
                __atomic_store_n(&a->down[f]->ReadIndex, __atomic_load_n(&a->down[f]->WriteIndex, __ATOMIC_ACQUIRE), __ATOMIC_RELEASE);
        }
        if (f == FifoNormal) { c->delayCycles = 0; c->synAddress = -1; }
        return 1;
    }
    if (is(h, "FnapConfigureInputPort") && expect(h, sizeof(FnapConfigureInputPort))) {
        if (d->ninputs == MAX_ITEMS) return 0;
        InPort *p = &d->inputs[d->ninputs++];
        strncpy(p->name, h->Component, 23);
        p->value = alloc(sizeof(Bitset)); p->filter = alloc(sizeof(Bitset));
        memset(&p->testMask, 0xff, sizeof p->testMask);
        ((FnapConfigureInputPort *)h)->pInputPortAddress = p->value;
        ((FnapConfigureInputPort *)h)->pFilterAddress = p->filter;
        return 1;
    }
    if (is(h, "FnapSetInputPort") && expect(h, sizeof(FnapSetInputPort))) {
        FnapSetInputPort *o = (FnapSetInputPort *)h;
        for (int i = 0; i < d->ninputs; i++)
            if (strncmp(d->inputs[i].name, h->Component, 23) == 0) {
                set_input_polarity(&d->inputs[i], &o->Polarity); d->inputs[i].testMap = o->TestMap; d->inputs[i].testMask = o->TestMask;
                memcpy(d->inputs[i].address, o->Address, sizeof o->Address);
            }
        return 1;
    }
    if (is(h, "FnapConfigureOutputPort") && expect(h, sizeof(FnapConfigureOutPort))) {
        if (d->noutputs == MAX_ITEMS) return 0;
        OutPort *p = &d->outputs[d->noutputs++];
        strncpy(p->name, h->Component, 23);
        p->value = alloc(2 * sizeof(Bitset));  /* the values, then the mask */
        ((FnapConfigureOutPort *)h)->pOutputPortAddress = p->value;
        return 1;
    }
    if (is(h, "FnapSetOutputPort") && expect(h, sizeof(FnapSetOutputPort))) {
        for (int i = 0; i < d->noutputs; i++)
            if (strncmp(d->outputs[i].name, h->Component, 23) == 0)
                memcpy(d->outputs[i].address, ((FnapSetOutputPort *)h)->Address, sizeof d->outputs[i].address);
        return 1;
    }
    /* Commands that return one shared cell right after the header: analog ports, share counters, the hand
     * wheel and its counter. */
    if (is(h, "FnapConfigureAnalogPort") || is(h, "FnapConfigureShareCounter")
        || is(h, "FnapConfigureHandWheel") || is(h, "FnapConfigureCounter")) {
        char key[64];
        snprintf(key, sizeof key, "%.12s%.23s", h->Command + 4, h->Component);
        int32_t *p = cell(d, key);
        if (!p) return 0;
        if (is(h, "FnapConfigureShareCounter")) {
            /* FNAP_SHARE_COUNTER_ADDR_CONFIGURE: three uints, then the counter pointer */
            *(int32_t **)((char *)h + sizeof(FnapHeader) + 16) = p;
        } else if (is(h, "FnapConfigureAnalogPort")) {
            /* FNAP_CONFIGURE_ANALOGPORT_PORT: the buffer pointer, then the port's type, length and initial value */
            *p = *(int32_t *)((char *)h + sizeof(FnapHeader) + sizeof(void *) + 8);
            ((FnapPointer *)h)->pointer = p;
        } else {
            ((FnapPointer *)h)->pointer = p;
        }
        return 1;
    }
    if (is(h, "FnapSetPauseOption") && expect(h, sizeof(FnapSetPauseOption))) {
        /* sent for the channel's "#UDM" (up-down motion) part */
        char name[24] = { 0 };
        for (int i = 0; i < 23 && h->Component[i] && h->Component[i] != '#'; i++) name[i] = h->Component[i];
        Channel *c = channel_by_name(d, name, 0);
        if (!c) return 0;
        c->pauseUpDown = ((FnapSetPauseOption *)h)->EnablePause;
        return 1;
    }
    fprintf(stderr, "device: unknown command %.32s for %.24s\n", h->Command, h->Component);
    return 0;
}

/* ---- exported adapter functions ---- */

void *Open(const char *name, const void *guid, const char *simuDll, int *isSimulation)
{
    (void)name; (void)simuDll;
    Device *d = alloc(sizeof(Device));
    pthread_mutex_init(&d->lock, NULL);
    const uint8_t *g = guid;
    snprintf(d->serial, sizeof d->serial, "SIM-%02X%02X%02X%02X", g[0], g[1], g[2], g[3]);
    *isSimulation = 1;
    return d;
}

void Close(void *handle)
{
    Device *d = handle;
    if (d->running) { d->running = 0; pthread_join(d->thread, NULL); }
}

int ExecuteCommand(void *handle, FnapHeader *h)
{
    Device *d = handle;
    pthread_mutex_lock(&d->lock);
    int result = execute(d, h);
    pthread_mutex_unlock(&d->lock);
    return result;
}

int GetNcBoardInfo(void *handle, int *version, int *usCycleTime, int *ppc, int *integerVelocity, char *description,
                   char *selfTest, void *reserved1, void *reserved2, int *regType, int *oemRegType, int *remainTime,
                   int *oemRemainTime, char *serialNumber, char *oemSerialNumber, int *limited)
{
    Device *d = handle;
    (void)reserved1; (void)reserved2;
    *version = 1; *usCycleTime = CYCLE_US; *ppc = MAX_PPC; *integerVelocity = 0;
    strcpy(description, "Simulation board");
    strcpy(selfTest, "");
    *regType = 0; *oemRegType = 0; *remainTime = 0; *oemRemainTime = 0; *limited = 1;
    strcpy(serialNumber, d->serial);
    strcpy(oemSerialNumber, "");
    return 1;
}

int Reg_RemainingTime(void *handle, int *regType, int *remainTime, int *baseTime, int *oemRegType, int *oemRemainTime, int *oemBaseTime)
{
    (void)handle;
    *regType = 0; *remainTime = 0; *baseTime = 0; *oemRegType = 0; *oemRemainTime = 0; *oemBaseTime = 0;
    return 1;
}

int Reg_IsValidRegCode(const char *code) { (void)code; return 0; }

int Reg_Register(void *handle, const char *code) { (void)handle; (void)code; return 0; }

void HookLogMessage(LogMessageEvent callback) { (void)callback; }
