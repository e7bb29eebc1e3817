/*
 * Stand-in for FTDI's D2XX driver (ftd2xx.dll) with a Nexys3 board behind it, for running the
 * program where neither can be had. Only the FT_* functions that src/Module1.cs imports.
 *
 * One device, present while the environment variable NEXYS3_DATA names a readable file. Each 'M'
 * written to it makes the board read that file (one point a line: x y1 y2) and queue its answer:
 * a 4-byte little-endian count N, then N doubles of x, N of y1 and N of y2, each 8-byte
 * little-endian IEEE 754. FT_GetQueueStatus and FT_Read serve that queue.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

#define FT_OK 0
#define FT_INVALID_HANDLE 1
#define FT_DEVICE_NOT_FOUND 2
#define FT_INVALID_PARAMETER 6
#define FT_OPEN_BY_DESCRIPTION 2
#define FT_LIST_BY_INDEX 0x40000000

static const char description[] = "Nexys3 board (stand-in)";

static int board;           /* its address is the handle */
static int opened;
static unsigned char *queue;
static size_t queued;
static size_t capacity;

/* Kept as given by the Set* calls */
static unsigned baudRate;
static unsigned char wordLength, stopBits, parity, xon, xoff;
static unsigned short flowControl;
static unsigned readTimeout, writeTimeout;

static int present(void)
{
    const char *path = getenv("NEXYS3_DATA");
    FILE *file;
    if (path == NULL || (file = fopen(path, "r")) == NULL)
        return 0;
    fclose(file);
    return 1;
}

static void put(uint64_t value, int bytes)
{
    int i;
    if (queued + bytes > capacity)
    {
        capacity = (queued + bytes) * 2;
        queue = realloc(queue, capacity);
    }
    for (i = 0; i < bytes; i++)
        queue[queued++] = (unsigned char)(value >> (8 * i));
}

static void put_block(const double *values, size_t count)
{
    size_t i;
    uint64_t bits;
    for (i = 0; i < count; i++)
    {
        memcpy(&bits, &values[i], sizeof bits);
        put(bits, 8);
    }
}

/* The board's answer to 'M': the measurement in the data file as it is now */
static void answer(void)
{
    const char *path = getenv("NEXYS3_DATA");
    FILE *file = path ? fopen(path, "r") : NULL;
    double *x = NULL, *y1 = NULL, *y2 = NULL;
    double a, b, c;
    size_t n = 0, size = 0;

    while (file != NULL && fscanf(file, "%lf %lf %lf", &a, &b, &c) == 3)
    {
        if (n == size)
        {
            size = size ? size * 2 : 64;
            x = realloc(x, size * sizeof *x);
            y1 = realloc(y1, size * sizeof *y1);
            y2 = realloc(y2, size * sizeof *y2);
        }
        x[n] = a;
        y1[n] = b;
        y2[n] = c;
        n++;
    }
    if (file != NULL)
        fclose(file);
    put(n, 4);
    put_block(x, n);
    put_block(y1, n);
    put_block(y2, n);
    free(x);
    free(y1);
    free(y2);
}

#define CHECK_HANDLE(handle) if ((handle) != &board || !opened) return FT_INVALID_HANDLE

unsigned FT_CreateDeviceInfoList(unsigned *numberOfDevices)
{
    *numberOfDevices = present() ? 1 : 0;
    return FT_OK;
}

unsigned FT_ListDevices(void *argument1, void *argument2, unsigned flags)
{
    if (!(flags & FT_LIST_BY_INDEX) || !(flags & FT_OPEN_BY_DESCRIPTION))
        return FT_INVALID_PARAMETER;
    if ((uintptr_t)argument1 != 0 || !present())
        return FT_DEVICE_NOT_FOUND;
    strcpy(argument2, description);
    return FT_OK;
}

unsigned FT_OpenEx(void *argument, unsigned flags, void **handle)
{
    if (flags != FT_OPEN_BY_DESCRIPTION || !present() || strcmp(argument, description) != 0)
        return FT_DEVICE_NOT_FOUND;
    opened = 1;
    queued = 0;
    *handle = &board;
    return FT_OK;
}

unsigned FT_Close(void *handle)
{
    CHECK_HANDLE(handle);
    opened = 0;
    queued = 0;
    return FT_OK;
}

unsigned FT_SetBaudRate(void *handle, unsigned rate)
{
    CHECK_HANDLE(handle);
    baudRate = rate;
    return FT_OK;
}

unsigned FT_SetDataCharacteristics(void *handle, unsigned char length, unsigned char stop, unsigned char par)
{
    CHECK_HANDLE(handle);
    wordLength = length;
    stopBits = stop;
    parity = par;
    return FT_OK;
}

unsigned FT_SetFlowControl(void *handle, unsigned short flow, unsigned char on, unsigned char off)
{
    CHECK_HANDLE(handle);
    flowControl = flow;
    xon = on;
    xoff = off;
    return FT_OK;
}

unsigned FT_SetTimeouts(void *handle, unsigned readMs, unsigned writeMs)
{
    CHECK_HANDLE(handle);
    readTimeout = readMs;
    writeTimeout = writeMs;
    return FT_OK;
}

unsigned FT_Write(void *handle, void *buffer, unsigned bytesToWrite, unsigned *bytesWritten)
{
    unsigned i;
    CHECK_HANDLE(handle);
    for (i = 0; i < bytesToWrite; i++)
        if (((unsigned char *)buffer)[i] == 'M')
            answer();
    *bytesWritten = bytesToWrite;
    return FT_OK;
}

unsigned FT_GetQueueStatus(void *handle, unsigned *bytesInQueue)
{
    CHECK_HANDLE(handle);
    *bytesInQueue = (unsigned)queued;
    return FT_OK;
}

unsigned FT_Read(void *handle, void *buffer, unsigned bytesToRead, unsigned *bytesReturned)
{
    size_t n;
    CHECK_HANDLE(handle);
    n = bytesToRead < queued ? bytesToRead : queued;
    memcpy(buffer, queue, n);
    memmove(queue, queue + n, queued - n);
    queued -= n;
    *bytesReturned = (unsigned)n;
    return FT_OK;
}
