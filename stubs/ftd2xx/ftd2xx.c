/*
 * Stand-in for the FTDI D2XX driver (ftd2xx.dll) together with the TDA-9 analyzer box behind it.
 * It is not the FTDI driver and not the analyzer: it is a small model of the box that lets the
 * project's FT_Device and FT_Common run on a machine without the hardware.
 *
 * Only the D2XX functions that FT_Device calls are here. The box has two channels:
 *   index 0 (channel A): MPSSE after FT_SetBitMode(..., 2). It answers the commands FT_Device
 *     sends: sync probes (bad op codes answered 0xFA op), pin reads (0x81, 0x83), byte and bit
 *     clocking for the bit-banged I2C bus, and the FPGA bitstream (0x19) with nCONFIG, nSTATUS
 *     and CONF_DONE on the low pins.
 *   index 1 (channel B): the sample stream, raw 16-bit little-endian mono samples both ways.
 *     Bytes written go to the DAC FIFO; ADC samples come back in real time at the sample rate
 *     set in the codec registers: while the DAC runs, each tick plays the next DAC sample and
 *     the ADC takes what the line on the jack brings back of it in the meter's input range
 *     (line.c), otherwise the ADC hears silence. When the DAC starts, its first sample comes
 *     DAC_LEAD ticks into the ADC's stream since the FIFO reset. The generator switch
 *     (device 16, register 200, bit 0) takes the output off the line: the ADC then hears the
 *     line's noise floor, random samples of -1, 0 and +1 (the noise signal reads about -92 dBm
 *     in the -10 dBm range), with the tone of the outside calibrator while it is on (calibrator.c).
 *     With the setting TDA9_CHANNEL the line goes to another copy of the program instead
 *     (channel.c): what this box sends, the other's ADC takes, and back. With the setting
 *     TDA9_EXCHANGE a telephone exchange is at the other end of the line (exchange.c).
 *
 * Low pins: bit0 SCL, bit1 SDA out, bit2 SDA in (nCONFIG while it is driven as an output),
 * bit3 nSTATUS, bit4 CONF_DONE, bit6 board power. High pins: bit3 reads 1 while the board is
 * powered (BATT_LOW line).
 *
 * I2C devices (7-bit addresses), present while the board is powered:
 *   16  generator and synthesizer control: register 200 bit0 = generator output on.
 *   42  FPGA/codec (needs the FPGA configured): 1..4 sample-rate word, little-endian,
 *       Fs = word * 2.56 MHz / 2^32, taken when register 5 bit0 goes 0 -> 1 (power-on value
 *       12800 Hz); 5 bit4 / bit5 = 1 clear the ADC / DAC overload latches; 6 status (read only):
 *       bits0-1 ADC data waiting and bits2-3 DAC FIFO fill, each in units of 240000 bytes
 *       (0..3), bit4 ADC overload, bit5 DAC overload (a sample at full scale), latched;
 *       8, 9 FPGA version 3.11; 10 stream control: bit0 DAC runs, writing bit1 empties both
 *       FIFOs and stops the DAC.
 *   81  EEPROM 4 KiB, 2-byte address (high byte first), 64-byte pages. It starts erased (0xFF)
 *       and keeps what is written in analyzer_eeprom.bin beside this library.
 *   93  module C9: 37-38 MCU version, 86-111 serial numbers and hardware versions, and the
 *       power rails as 16-bit words (low byte first) from register 112 on, two registers a rail
 *       in the order of POWER_STATE_Enum: millivolts, except AKB (charge %), POWER_STATUS
 *       (status byte: external supply, battery in norm, charged) and FM_ISO_PW_ON (1 = on).
 *   94  line module LL: 37-38 MCU version, 90-93 serial number and hardware version; 40 relays,
 *       bit 0x20 relay K6 (the second low-pass filter bypassed: the 0 dBm and -10 dBm ranges),
 *       on at power-on.
 *   95  PSTN module: 37-38, 90-93 as above (hardware H3.21); 40 relays, bit 0x10 closes the
 *       loop (off hook); 41 line status (0 = idle); 47 dial state (0 = ready); line measurement
 *       read from 48: status (bit 0x80 = offline), voltage code (high, low), current code
 *       (high, low). The line gives 48 V on hook, 8 V and 30 mA off hook, or the outside
 *       calibrator's voltage and current while it is on. With the exchange (exchange.c) the
 *       line status, register 42 (the rings after which the module answers) and the pulse
 *       dialling (43-46 and 48 on, 47 its state) work, and the line rings.
 * Other registers are plain memory that reads back what was written (power-on value 0). The
 * devices that CommonData names are among these: Ext1Control 16, ExtDevice 42, TDA9Control 94.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <dlfcn.h>
#include <pthread.h>

#define FT_OK 0
#define FT_INVALID_HANDLE 1
#define FT_DEVICE_NOT_FOUND 2
#define FT_DEVICE_NOT_OPENED 3

#define UNIT 240000                 /* status fill unit, bytes */
#define FIFO_SIZE (4 * UNIT)        /* DAC FIFO and ADC queue, bytes */
#define EEPROM_SIZE 4096
#define DAC_LEAD 256                /* ADC ticks from the FIFO reset to the DAC's first sample */

typedef struct { uint8_t *d; uint32_t cap, head, len; } queue;

static void q_init(queue *q, uint32_t cap) { if (!q->d) { q->d = malloc(cap); q->cap = cap; } q->head = q->len = 0; }
static void q_push(queue *q, uint8_t b) { if (q->len < q->cap) { q->d[(q->head + q->len) % q->cap] = b; q->len++; } }
static uint8_t q_pop(queue *q) { uint8_t b = q->d[q->head]; q->head = (q->head + 1) % q->cap; q->len--; return b; }

typedef struct {
    int open, mpsse, rd_ms, wr_ms, latency_ms;
    queue rx;                       /* answers / ADC samples to the host */
    uint8_t cmd[0x10010];           /* MPSSE command bytes not yet complete */
    uint32_t ncmd;
} channel;

static pthread_mutex_t mtx = PTHREAD_MUTEX_INITIALIZER;
static channel ch[2];

/* board */
static uint8_t lo_val, lo_dir, hi_val, hi_dir;
static int powered;
enum { FPGA_OFF, FPGA_RESET, FPGA_WAIT, FPGA_DONE };
static int fpga;

/* I2C register devices */
typedef struct { int addr; uint8_t reg[256]; int ptr; } regdev;
static regdev dev16 = { .addr = 16 }, dev42 = { .addr = 42 }, dev93 = { .addr = 93 }, dev94 = { .addr = 94 }, dev95 = { .addr = 95 };
static regdev *devs[] = { &dev16, &dev42, &dev93, &dev94, &dev95 };
static uint8_t eeprom[EEPROM_SIZE];
static int ee_ptr, ee_dirty;
static char ee_path[4096];

/* I2C bus: the slave addressed since the last START */
enum { I2C_IDLE, I2C_ADDR, I2C_PTR, I2C_DATA, I2C_READ };
static int i2c_state, i2c_dev, i2c_ptr_bytes, i2c_ack;
static int scl = 1, sda = 1;

/* stream */
static double fs;
static struct timespec t0, t_sent;
static uint64_t produced, dac_from;   /* ticks since the clock (re)started; the tick of the DAC's first sample */
static queue dac;
static int adc_ovl, dac_ovl;

/* The outside calibrator on the line (calibrator.c). */
void calibrator_open(void);
int16_t calibrator_tone(int16_t noise, double fs, int range);
void calibrator_line(int off_hook, double *u, double *i_mA);
/* The line on the jack while the generator is on it (line.c). */
int16_t line_adc(int16_t s, int16_t far, uint64_t tick, double fs, int range);

/* The line's noise floor while the generator is off it: -1, 0 or +1 (xorshift). */
static uint32_t noise_state = 2463534242u;
int16_t line_noise(void)
{
    noise_state ^= noise_state << 13; noise_state ^= noise_state >> 17; noise_state ^= noise_state << 5;
    return (int16_t)(noise_state % 3) - 1;
}

static double since(const struct timespec *t)
{
    struct timespec n;
    clock_gettime(CLOCK_MONOTONIC, &n);
    return (n.tv_sec - t->tv_sec) + (n.tv_nsec - t->tv_nsec) / 1e9;
}

int channel_line(double t, double fs, int16_t *s);   /* channel.c: two units on one line */
/* exchange.c: a telephone exchange on the line */
void exchange_open(uint8_t *pstn_regs);
void exchange_write(int reg, uint8_t v);
int16_t exchange_line(double t, double fs, int16_t sent, int16_t heard, int range);
void exchange_ringing(double *u);

static void restart_clock(void) { clock_gettime(CLOCK_MONOTONIC, &t0); produced = dac_from = 0; }

static void set_rate_from_regs(void)
{
    uint32_t w = dev42.reg[1] | dev42.reg[2] << 8 | dev42.reg[3] << 16 | (uint32_t)dev42.reg[4] << 24;
    fs = w * 2560000.0 / 4294967296.0;
    restart_clock();
}

/* The meter's input range that ResetGenerator sets for a phase (0: +20 dBm, 1: 0 dBm, 2: -10 dBm):
   register 0xD8 of device 16 holds 20 in the -10 dBm range, register 40 of device 94 bit 0x20
   bypasses the second low-pass filter in the 0 and -10 dBm ranges. */
static int input_range(void) { return dev16.reg[0xD8] == 20 ? 2 : (dev94.reg[40] & 0x20) ? 1 : 0; }

/* Runs the sample clock up to now: plays DAC samples and queues ADC samples on channel B. The
   host sees new samples once per latency period of channel B, as the chip sends them. */
static void stream_update(int force)
{
    if (fpga != FPGA_DONE) return;
    if (!force && since(&t_sent) * 1000 < ch[1].latency_ms) return;
    clock_gettime(CLOCK_MONOTONIC, &t_sent);
    uint64_t due = (uint64_t)(since(&t0) * fs);
    int dac_run = dev42.reg[10] & 1, out_on = dev16.reg[200] & 1;
    queue *rx = &ch[1].rx;
    for (; produced < due; produced++) {
        if (rx->len + 2 > rx->cap && (!dac_run || dac.len < 2)) { produced = due; break; }
        int16_t s = 0;
        if (dac_run && produced >= dac_from && dac.len >= 2) {
            uint8_t lo = q_pop(&dac);
            s = (int16_t)(lo | q_pop(&dac) << 8);
            if (s == 32767 || s == -32768) dac_ovl = 1;
        }
        if (!out_on) s = line_noise();
        double t = t0.tv_sec + t0.tv_nsec / 1e9 + produced / fs;
        int16_t sent = s;
        if (channel_line(t, fs, &s)) s = line_noise();
        if (!out_on) s = calibrator_tone(s, fs, input_range());
        else s = line_adc(sent, s, produced, fs, input_range());
        s = exchange_line(t, fs, sent, s, input_range());
        if (s == 32767 || s == -32768) adc_ovl = 1;
        if (rx->len + 2 <= rx->cap) { q_push(rx, (uint8_t)s); q_push(rx, (uint8_t)(s >> 8)); }
    }
}

static void put16(regdev *d, int reg, int v) { d->reg[reg] = (uint8_t)v; d->reg[reg + 1] = (uint8_t)(v >> 8); }
static void id(regdev *d, int reg, int serial, int hw_major, int hw_minor)
{
    d->reg[reg] = serial >> 8; d->reg[reg + 1] = serial & 0xFF; d->reg[reg + 2] = hw_major; d->reg[reg + 3] = hw_minor;
}

/* Power-on state of the modules. */
static void modules_reset(void)
{
    static const int rails[17] = { 100, 0x63, 0, 8200, 5000, 5000, 3300, 1, 3600, 5000, 12000, -12000, 0,
                                   4500, -4500, 5000, 5000 };
    for (int i = 0; i < 5; i++) { memset(devs[i]->reg, 0, 256); devs[i]->ptr = 0; }
    dev93.reg[37] = 1; dev93.reg[38] = 0;
    id(&dev93, 86, 1, 1, 0); id(&dev93, 90, 1, 1, 0); id(&dev93, 96, 1, 1, 0); id(&dev93, 102, 1, 1, 0); id(&dev93, 108, 1, 1, 0);
    for (int i = 0; i < 17; i++) put16(&dev93, 112 + 2 * i, rails[i]);
    dev94.reg[37] = 1; dev94.reg[38] = 0; id(&dev94, 90, 1, 1, 0);
    dev94.reg[40] = 0x20;                                        /* K6: the 0 dBm range */
    dev95.reg[37] = 1; dev95.reg[38] = 0; id(&dev95, 90, 1, 3, 21);
}

/* FPGA registers after configuration. */
static void fpga_start(void)
{
    memset(dev42.reg, 0, 256);
    dev42.reg[1] = 0x14; dev42.reg[2] = 0xAE; dev42.reg[3] = 0x47; dev42.reg[4] = 0x01;   /* 12800 Hz */
    dev42.reg[8] = 3; dev42.reg[9] = 11;
    adc_ovl = dac_ovl = 0;
    q_init(&dac, FIFO_SIZE);
    q_init(&ch[1].rx, FIFO_SIZE);
    set_rate_from_regs();
}

/* Line measurement of the PSTN module, in the module's codes. */
static void line_measure(void)
{
    int off_hook = dev95.reg[40] & 0x10;
    double u = off_hook ? 8.0 : 48.0, i_mA = off_hook ? 30.0 : 0.0;
    exchange_ringing(&u);
    calibrator_line(off_hook, &u, &i_mA);
    int cu = (int)(u / 0.006289308 + 15941 + 0.5);
    int ci = (int)((i_mA - u / 0.6) / 8.3337e-3 + 19999 + 0.5);
    dev95.reg[48] = 0;
    dev95.reg[49] = cu >> 8; dev95.reg[50] = cu & 0xFF;
    dev95.reg[51] = ci >> 8; dev95.reg[52] = ci & 0xFF;
}

static void ee_save(void)
{
    FILE *f = fopen(ee_path, "wb");
    if (f) { fwrite(eeprom, 1, EEPROM_SIZE, f); fclose(f); }
    ee_dirty = 0;
}

__attribute__((constructor)) static void ee_load(void)
{
    Dl_info info;
    memset(eeprom, 0xFF, EEPROM_SIZE);
    if (dladdr((void *)ee_load, &info) && info.dli_fname) {
        strncpy(ee_path, info.dli_fname, sizeof ee_path - 32);
        char *slash = strrchr(ee_path, '/');
        strcpy(slash ? slash + 1 : ee_path, "analyzer_eeprom.bin");
    } else strcpy(ee_path, "analyzer_eeprom.bin");
    FILE *f = fopen(ee_path, "rb");
    if (f) { if (fread(eeprom, 1, EEPROM_SIZE, f) != EEPROM_SIZE) memset(eeprom, 0xFF, EEPROM_SIZE); fclose(f); }
}

static regdev *find_dev(int addr)
{
    if (!powered) return NULL;
    for (int i = 0; i < 5; i++)
        if (devs[i]->addr == addr && (addr != 42 || fpga == FPGA_DONE)) return devs[i];
    return NULL;
}

/* A register as the device holds it (0 while the board is off), for line.c. */
uint8_t box_register(int addr, int reg)
{
    for (int i = 0; i < 5; i++)
        if (devs[i]->addr == addr) return powered ? devs[i]->reg[reg] : 0;
    return 0;
}

static uint8_t reg_read(regdev *d, int reg)
{
    if (d == &dev42 && reg == 6) {
        stream_update(1);
        int a = ch[1].rx.len / UNIT, f = dac.len / UNIT;
        return (a > 3 ? 3 : a) | (f > 3 ? 3 : f) << 2 | adc_ovl << 4 | dac_ovl << 5;
    }
    if (d == &dev95 && reg >= 40 && reg <= 47) stream_update(1);
    if (d == &dev95 && reg >= 48 && reg <= 52) line_measure();
    return d->reg[reg];
}

static void reg_write(regdev *d, int reg, uint8_t v)
{
    stream_update(1);
    uint8_t old = d->reg[reg];
    if (d == &dev42 && reg == 6) return;
    d->reg[reg] = v;
    if (d == &dev95) exchange_write(reg, v);
    if (d == &dev42 && reg == 5) {
        if (!(old & 1) && (v & 1)) set_rate_from_regs();
        if (v & 0x10) adc_ovl = 0;
        if (v & 0x20) dac_ovl = 0;
    }
    if (d == &dev42 && reg == 10 && (v & 1) && !(old & 1)) {   /* the DAC starts DAC_LEAD ticks in */
        ch[1].rx.len = 0;
        restart_clock();
        t0.tv_nsec -= (long)(DAC_LEAD / fs * 1e9);
        if (t0.tv_nsec < 0) t0.tv_nsec += 1000000000, t0.tv_sec--;
        dac_from = DAC_LEAD;
    }
    if (d == &dev42 && reg == 10 && (v & 2)) {
        d->reg[10] = 0;
        dac.len = 0;
        ch[1].rx.len = 0;
        restart_clock();
    }
}

/* A byte clocked from the master to the addressed slave; sets the slave's ACK. */
static void i2c_byte_in(uint8_t b)
{
    regdev *d;
    i2c_ack = 0;
    switch (i2c_state) {
    case I2C_ADDR:
        i2c_dev = b >> 1;
        if (i2c_dev == 81 ? powered : find_dev(i2c_dev) != NULL) {
            i2c_ack = 1;
            i2c_state = (b & 1) ? I2C_READ : I2C_PTR;
            i2c_ptr_bytes = 0;
        } else i2c_state = I2C_IDLE;
        break;
    case I2C_PTR:
        i2c_ack = 1;
        if (i2c_dev == 81) {
            ee_ptr = ((ee_ptr << 8) | b) & (EEPROM_SIZE - 1);
            if (++i2c_ptr_bytes == 2) i2c_state = I2C_DATA;
        } else {
            find_dev(i2c_dev)->ptr = b;
            i2c_state = I2C_DATA;
        }
        break;
    case I2C_DATA:
        i2c_ack = 1;
        if (i2c_dev == 81) {
            eeprom[ee_ptr] = b;
            ee_ptr = (ee_ptr & ~63) | ((ee_ptr + 1) & 63);     /* a page write wraps in its page */
            ee_dirty = 1;
        } else {
            d = find_dev(i2c_dev);
            reg_write(d, d->ptr, b);
            d->ptr = (d->ptr + 1) & 0xFF;
        }
        break;
    }
}

/* A byte clocked from the addressed slave to the master. */
static uint8_t i2c_byte_out(void)
{
    if (i2c_state != I2C_READ) return 0xFF;
    if (i2c_dev == 81) { uint8_t b = eeprom[ee_ptr]; ee_ptr = (ee_ptr + 1) & (EEPROM_SIZE - 1); return b; }
    regdev *d = find_dev(i2c_dev);
    if (!d) return 0xFF;
    uint8_t b = reg_read(d, d->ptr);
    d->ptr = (d->ptr + 1) & 0xFF;
    return b;
}

static int sda_driven(void) { return lo_dir & 2; }

/* Low pins written: power, nCONFIG and the I2C START / STOP conditions. */
static void set_low(uint8_t val, uint8_t dir)
{
    lo_val = val; lo_dir = dir;
    int pw = (dir & 0x40) && (val & 0x40);
    if (pw && !powered) { powered = 1; fpga = FPGA_WAIT; modules_reset(); }
    if (!pw && powered) { powered = 0; fpga = FPGA_OFF; i2c_state = I2C_IDLE; }
    if (powered) {
        int nconfig_low = (dir & 4) && !(val & 4);
        if (nconfig_low) fpga = FPGA_RESET;
        else if (fpga == FPGA_RESET) fpga = FPGA_WAIT;
    }
    int nscl = (dir & 1) ? (val & 1) : 1, nsda = sda_driven() ? (val >> 1 & 1) : 1;
    if (scl && nscl && sda != nsda) {
        if (!nsda) { i2c_state = I2C_ADDR; }                       /* START */
        else { i2c_state = I2C_IDLE; if (ee_dirty) ee_save(); }   /* STOP */
    }
    scl = nscl; sda = nsda;
}

static uint8_t read_low(void)
{
    uint8_t in = 0x01 | 0x02 | 0x04;                             /* SCL and SDA pulled up */
    if (powered && fpga != FPGA_RESET) in |= 0x08;              /* nSTATUS */
    if (fpga == FPGA_DONE) in |= 0x10;                           /* CONF_DONE */
    return (lo_val & lo_dir) | (in & ~lo_dir);
}

static uint8_t read_high(void) { return (hi_val & hi_dir) | ((powered ? 0x08 : 0) & ~hi_dir); }

/* Length of the MPSSE command at c (n bytes available), or 0 if it is not complete yet. */
static uint32_t cmd_len(const uint8_t *c, uint32_t n)
{
    switch (c[0]) {
    case 0x80: case 0x82: case 0x86: return n >= 3 ? 3 : 0;
    case 0x11: case 0x19: { if (n < 3) return 0; uint32_t l = 4 + (c[1] | c[2] << 8); return n >= l ? l : 0; }
    case 0x13: return n >= 3 ? 3 : 0;
    case 0x24: return n >= 3 ? 3 : 0;
    case 0x26: return n >= 2 ? 2 : 0;
    default: return 1;
    }
}

static void mpsse(channel *c, const uint8_t *p)
{
    uint32_t len, i;
    switch (p[0]) {
    case 0x80: set_low(p[1], p[2]); break;
    case 0x82: hi_val = p[1]; hi_dir = p[2]; break;
    case 0x81: q_push(&c->rx, read_low()); break;
    case 0x83: q_push(&c->rx, read_high()); break;
    case 0x84: case 0x85: case 0x86: case 0x87: break;
    case 0x11:                                                   /* bytes out, MSB first: I2C */
        len = (p[1] | p[2] << 8) + 1;
        for (i = 0; i < len; i++) i2c_byte_in(p[3 + i]);
        break;
    case 0x19:                                                   /* bytes out, LSB first: bitstream */
        if (fpga == FPGA_WAIT) fpga = FPGA_DONE, fpga_start();
        break;
    case 0x13: {                                                 /* bit out: the master's ACK */
        int bit = sda_driven() ? (p[2] >> 7 & 1) : 1;
        if (i2c_state == I2C_READ && bit) i2c_state = I2C_IDLE;
        break;
    }
    case 0x24:                                                   /* bytes in */
        len = (p[1] | p[2] << 8) + 1;
        for (i = 0; i < len; i++) q_push(&c->rx, i2c_byte_out());
        break;
    case 0x26: {                                                 /* bit in: the slave's ACK */
        int line = (i2c_ack ? 0 : 1) & (sda_driven() ? (lo_val >> 1 & 1) : 1);
        i2c_ack = 0;
        q_push(&c->rx, (uint8_t)line);
        break;
    }
    default:                                                     /* bad command */
        q_push(&c->rx, 0xFA); q_push(&c->rx, p[0]);
        break;
    }
}

static channel *get(uint32_t h) { return (h == 1 || h == 2) && ch[h - 1].open ? &ch[h - 1] : NULL; }

static void wait_ms(int ms)
{
    pthread_mutex_unlock(&mtx);
    usleep(ms * 1000);
    pthread_mutex_lock(&mtx);
}

uint32_t FT_Open(int index, uint32_t *handle)
{
    if (index < 0 || index > 1) return FT_DEVICE_NOT_FOUND;
    pthread_mutex_lock(&mtx);
    uint32_t st = FT_DEVICE_NOT_OPENED;
    if (!ch[index].open) {
        channel *c = &ch[index];
        c->open = 1; c->mpsse = 0; c->ncmd = 0; c->rd_ms = c->wr_ms = 0; c->latency_ms = 16;
        q_init(&c->rx, FIFO_SIZE);
        if (index == 1) stream_update(1), c->rx.len = 0;
        calibrator_open();
        exchange_open(dev95.reg);
        *handle = index + 1;
        st = FT_OK;
    }
    pthread_mutex_unlock(&mtx);
    return st;
}

uint32_t FT_Close(uint32_t h)
{
    pthread_mutex_lock(&mtx);
    channel *c = get(h);
    if (c) c->open = 0;
    pthread_mutex_unlock(&mtx);
    return c ? FT_OK : FT_INVALID_HANDLE;
}

uint32_t FT_Write(uint32_t h, const void *buf, int n, int *written)
{
    pthread_mutex_lock(&mtx);
    channel *c = get(h);
    *written = 0;
    if (!c) { pthread_mutex_unlock(&mtx); return FT_INVALID_HANDLE; }
    const uint8_t *p = buf;
    if (h == 1) {
        if (c->mpsse)
            for (int i = 0; i < n; i++) {
                if (c->ncmd < sizeof c->cmd) c->cmd[c->ncmd++] = p[i];
                uint32_t l = cmd_len(c->cmd, c->ncmd);
                if (l) { mpsse(c, c->cmd); memmove(c->cmd, c->cmd + l, c->ncmd - l); c->ncmd -= l; }
            }
        *written = n;
    } else {
        /* DAC FIFO: what fits now, waiting up to the write timeout for room */
        double waited = 0;
        int i = 0;
        for (;;) {
            stream_update(1);
            if (fpga != FPGA_DONE) { i = n; break; }
            while (i < n && dac.len < dac.cap) q_push(&dac, p[i++]);
            if (i == n || i > 0 || waited >= c->wr_ms) break;
            wait_ms(5); waited += 5;
        }
        *written = i;
    }
    pthread_mutex_unlock(&mtx);
    return FT_OK;
}

uint32_t FT_Read(uint32_t h, void *buf, int n, int *got)
{
    pthread_mutex_lock(&mtx);
    channel *c = get(h);
    *got = 0;
    if (!c) { pthread_mutex_unlock(&mtx); return FT_INVALID_HANDLE; }
    /* what is there, waiting up to the read timeout for the rest */
    double waited = 0;
    for (;;) {
        if (h == 2) stream_update(0);
        if ((int)c->rx.len >= n || waited >= c->rd_ms) break;
        wait_ms(2); waited += 2;
    }
    uint8_t *p = buf;
    while (*got < n && c->rx.len) p[(*got)++] = q_pop(&c->rx);
    pthread_mutex_unlock(&mtx);
    return FT_OK;
}

uint32_t FT_GetStatus(uint32_t h, uint32_t *rx, uint32_t *tx, uint32_t *ev)
{
    pthread_mutex_lock(&mtx);
    channel *c = get(h);
    if (c && h == 2) stream_update(0);
    *rx = c ? c->rx.len : 0; *tx = 0; *ev = 0;
    pthread_mutex_unlock(&mtx);
    return c ? FT_OK : FT_INVALID_HANDLE;
}

uint32_t FT_SetBitMode(uint32_t h, int mask, int mode)
{
    pthread_mutex_lock(&mtx);
    channel *c = get(h);
    if (c) { c->mpsse = (mode & 0xFF) == 2; c->ncmd = 0; }
    pthread_mutex_unlock(&mtx);
    return c ? FT_OK : FT_INVALID_HANDLE;
}

uint32_t FT_SetTimeouts(uint32_t h, int rd, int wr)
{
    pthread_mutex_lock(&mtx);
    channel *c = get(h);
    if (c) { c->rd_ms = rd; c->wr_ms = wr; }
    pthread_mutex_unlock(&mtx);
    return c ? FT_OK : FT_INVALID_HANDLE;
}

uint32_t FT_Purge(uint32_t h, uint32_t mask)
{
    pthread_mutex_lock(&mtx);
    channel *c = get(h);
    if (c && (mask & 1)) { if (h == 2) stream_update(1); c->rx.len = 0; }
    if (c && (mask & 2)) c->ncmd = 0;
    pthread_mutex_unlock(&mtx);
    return c ? FT_OK : FT_INVALID_HANDLE;
}

uint32_t FT_ResetDevice(uint32_t h)
{
    pthread_mutex_lock(&mtx);
    channel *c = get(h);
    if (c) { c->mpsse = 0; c->ncmd = 0; c->rx.len = 0; }
    pthread_mutex_unlock(&mtx);
    return c ? FT_OK : FT_INVALID_HANDLE;
}

/* Calls that change nothing in this model; the stand-in checks the handle. */
static uint32_t check(uint32_t h)
{
    pthread_mutex_lock(&mtx);
    uint32_t st = get(h) ? FT_OK : FT_INVALID_HANDLE;
    pthread_mutex_unlock(&mtx);
    return st;
}

uint32_t FT_SetUSBParameters(uint32_t h, uint32_t in, uint32_t out) { return check(h); }
uint32_t FT_SetBaudRate(uint32_t h, int baud) { return check(h); }
uint32_t FT_StopInTask(uint32_t h) { return check(h); }
uint32_t FT_RestartInTask(uint32_t h) { return check(h); }
uint32_t FT_ResetPort(uint32_t h) { return check(h); }

uint32_t FT_SetLatencyTimer(uint32_t h, int ms)
{
    pthread_mutex_lock(&mtx);
    channel *c = get(h);
    if (c) c->latency_ms = ms & 0xFF;
    pthread_mutex_unlock(&mtx);
    return c ? FT_OK : FT_INVALID_HANDLE;
}
