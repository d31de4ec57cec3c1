/* Stand-in for coredll.dll, the Windows CE kernel, on Linux: the kernel entry points that TDA-9
 * calls (besides waveOut, in waveout.c). Built as libcoredll.so beside the program; TDA9's .config
 * maps coredll.dll and coreDll.dll to it.
 *  - GetSystemMetrics: the sizes that Mono's Windows Forms draws here.
 *  - Get/SetSystemMemoryDivision: this host splits no RAM off for an object store; the division
 *    keeps what was set (none at first) for the life of the process.
 *  - CreateFileMapping/CloseHandle/GetLastError: a named mapping is a lock on a file of that name
 *    in the temp folder. It exists while some process holds a handle to it, and the system drops
 *    the lock when that process ends, so a second running copy gets ERROR_ALREADY_EXISTS.
 *  - GetSystemInfo, LocalAlloc, LocalFree: from the C library. */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define SM_CXVSCROLL 2
#define SM_CXSMICON 49
#define SM_CYSMICON 50

#define ERROR_ACCESS_DENIED 5
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_INVALID_PARAMETER 87
#define ERROR_ALREADY_EXISTS 183
#define LMEM_ZEROINIT 0x40

static __thread int last_error;

int GetLastError(void)
{
    return last_error;
}

int GetSystemMetrics(int nIndex)
{
    switch (nIndex) {
    case SM_CXVSCROLL: /* Mono's scroll bars and small icons are 16 pixels */
    case SM_CXSMICON:
    case SM_CYSMICON:
        return 16;
    }
    return 0;
}

static long store_pages;

int GetSystemMemoryDivision(int *lpdwStorePages, int *lpdwRamPages, int *lpdwPageSize)
{
    *lpdwStorePages = (int)store_pages;
    *lpdwRamPages = (int)(sysconf(_SC_PHYS_PAGES) - store_pages);
    *lpdwPageSize = (int)sysconf(_SC_PAGESIZE);
    return 1;
}

int SetSystemMemoryDivision(int dwStorePages)
{
    if (dwStorePages < 0 || dwStorePages > sysconf(_SC_PHYS_PAGES)) {
        last_error = ERROR_INVALID_PARAMETER;
        return 0;
    }
    store_pages = dwStorePages;
    return 1;
}

/* A mapping handle: the open lock file (-1 for a mapping without a name). */
typedef struct {
    int fd;
} MAPPING;

/* hFile, protection and size do not matter here: nothing maps a view of it. */
void *CreateFileMapping(void *hFile, void *lpAttributes, int flProtect, int dwMaximumSizeHigh,
                        int dwMaximumSizeLow, const char *lpName)
{
    MAPPING *m = malloc(sizeof *m);
    struct flock fl = { .l_whence = SEEK_SET };
    const char *tmp = getenv("TMPDIR");
    char path[4096];

    last_error = 0;
    if (!m) {
        last_error = ERROR_NOT_ENOUGH_MEMORY;
        return NULL;
    }
    m->fd = -1;
    if (!lpName)
        return m;
    snprintf(path, sizeof path, "%s/%s", tmp && *tmp ? tmp : "/tmp", lpName);
    m->fd = open(path, O_RDWR | O_CREAT | O_CLOEXEC, 0666);
    if (m->fd < 0) {
        last_error = errno == EACCES ? ERROR_ACCESS_DENIED : ERROR_INVALID_PARAMETER;
        free(m);
        return NULL;
    }
    /* The first holder gets the write lock and turns it into a read lock (in one step: open file
     * description locks convert atomically); every later one finds the write lock refused, and
     * holds a read lock beside the others. */
    fl.l_type = F_WRLCK;
    if (fcntl(m->fd, F_OFD_SETLK, &fl) != 0)
        last_error = ERROR_ALREADY_EXISTS;
    fl.l_type = F_RDLCK;
    fcntl(m->fd, F_OFD_SETLKW, &fl);
    return m;
}

int CloseHandle(void *hObject)
{
    MAPPING *m = hObject;

    if (!m)
        return 0;
    if (m->fd >= 0)
        close(m->fd);
    free(m);
    return 1;
}

typedef struct {
    uint16_t wProcessorArchitecture;
    uint16_t wReserved;
    uint32_t dwPageSize;
    void *lpMinimumApplicationAddress;
    void *lpMaximumApplicationAddress;
    uintptr_t dwActiveProcessorMask;
    uint32_t dwNumberOfProcessors;
    uint32_t dwProcessorType;
    uint32_t dwAllocationGranularity;
    uint16_t wProcessorLevel;
    uint16_t wProcessorRevision;
} SYSTEM_INFO;

/* Only the sizes: the program reads the page size. */
void GetSystemInfo(SYSTEM_INFO *lpSystemInfo)
{
    memset(lpSystemInfo, 0, sizeof *lpSystemInfo);
    lpSystemInfo->dwPageSize = (uint32_t)sysconf(_SC_PAGESIZE);
    lpSystemInfo->dwAllocationGranularity = lpSystemInfo->dwPageSize;
    lpSystemInfo->dwNumberOfProcessors = (uint32_t)sysconf(_SC_NPROCESSORS_ONLN);
}

void *LocalAlloc(int uFlags, uint32_t uBytes)
{
    void *p = (uFlags & LMEM_ZEROINIT) ? calloc(1, uBytes) : malloc(uBytes);

    if (!p)
        last_error = ERROR_NOT_ENOUGH_MEMORY;
    return p;
}

void *LocalFree(void *hMem)
{
    free(hMem);
    return NULL;
}
