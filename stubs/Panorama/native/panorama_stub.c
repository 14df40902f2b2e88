/*
 * Stand-in for native code that cannot be had here (built by Panorama.Stubs.csproj with gcc,
 * loaded by Mono through the dllmap in 024_QuaviNor/QuaviNor.dll.config):
 *  - DNP's PanoramaProc.dll / PanoramaProc64.dll (PP_* entry points that ClassPanoramaModule_x86/x64
 *    import): PP_Divide cuts the source into overlapping panels (scaled to the panorama size),
 *    PP_ProcessLhs/Rhs/Both check the ICC and look-up table files and fade the ink density across
 *    the overlap so the double-printed band does not come out darker, PP_SetCorrectionParam checks
 *    the correction file and keeps temperature and humidity. The ICC colour conversion itself is
 *    left as identity (the table format is the maker's).
 *  - the Windows spooler calls PrinterGlobal declares (winspool OpenPrinterW, GetPrinter level 5,
 *    ClosePrinter; kernel32 lstrlenA), answered from the CUPS queues (`lpstat -v`). Every queue
 *    here stands in for a DNP printer on a USB port, so its port is USB001, USB002, ... in queue order.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define NORMAL 0
#define ERR_PARAM (-3)
#define ERR_ICCTBLFILE_OPEN (-101)
#define ERR_ICCTBLFILE_NODATA (-105)
#define ERR_LUTFILE_OPEN (-300)
#define ERR_LUTFILE_NODATA (-305)
#define ERR_CORRFILE_OPEN (-400)
#define ERR_CORRFILE_NODATA (-405)

typedef struct {
    uint32_t numOfDiv, overlapWidth, srcWidth, srcHeight, dstWidth, dstHeight;
} DivideParam;

static double g_temp, g_humid;

/* UTF-16 file name from the LPWStr marshalling to a UTF-8 path with '/' separators. */
static void to_path(const uint16_t *w, char *out, size_t n)
{
    size_t o = 0;
    for (; w && *w && o + 4 < n; w++) {
        uint32_t c = *w;
        if (c == '\\') c = '/';
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = (char)(0xC0 | (c >> 6)); out[o++] = (char)(0x80 | (c & 0x3F)); }
        else { out[o++] = (char)(0xE0 | (c >> 12)); out[o++] = (char)(0x80 | ((c >> 6) & 0x3F)); out[o++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[o] = 0;
}

/* 0 when the table file opens and holds at least one non-blank line, else the open/no-data code. */
static int check_table(const uint16_t *file, int errOpen, int errNoData)
{
    char path[4096], line[1024];
    FILE *f;
    int data = 0;
    to_path(file, path, sizeof path);
    f = fopen(path, "r");
    if (!f) return errOpen;
    while (!data && fgets(line, sizeof line, f))
        for (char *p = line; *p; p++)
            if (*p != ' ' && *p != '\t' && *p != '\r' && *p != '\n') { data = 1; break; }
    fclose(f);
    return data ? NORMAL : errNoData;
}

void PP_Initialize(void) { g_temp = 0; g_humid = 0; }
void PP_Finalize(void) { }
int PP_Reset(void) { g_temp = 0; g_humid = 0; return NORMAL; }

int PP_SetCorrectionParam(double temp, double humid, const uint16_t *corrFile)
{
    int r = check_table(corrFile, ERR_CORRFILE_OPEN, ERR_CORRFILE_NODATA);
    if (r == NORMAL) { g_temp = temp; g_humid = humid; }
    return r;
}

/* Panels of dstWidth x dstHeight (32 bpp) overlap by overlapWidth; together they span
 * n*dstWidth-(n-1)*overlap pixels, onto which the source is scaled (nearest neighbour). */
int PP_Divide(uint8_t *dst0, uint8_t *dst1, uint8_t *dst2, const uint8_t *src, const DivideParam *p)
{
    uint8_t *dst[3] = { dst0, dst1, dst2 };
    uint32_t n, x, y, i, total;
    if (!p || !src || p->numOfDiv < 1 || p->numOfDiv > 3 || !p->srcWidth || !p->srcHeight ||
        !p->dstWidth || !p->dstHeight || p->overlapWidth >= p->dstWidth)
        return ERR_PARAM;
    n = p->numOfDiv;
    for (i = 0; i < n; i++) if (!dst[i]) return ERR_PARAM;
    total = n * p->dstWidth - (n - 1) * p->overlapWidth;
    for (i = 0; i < n; i++)
        for (y = 0; y < p->dstHeight; y++) {
            const uint8_t *srow = src + (size_t)((uint64_t)y * p->srcHeight / p->dstHeight) * p->srcWidth * 4;
            uint8_t *drow = dst[i] + (size_t)y * p->dstWidth * 4;
            for (x = 0; x < p->dstWidth; x++) {
                uint64_t X = (uint64_t)i * (p->dstWidth - p->overlapWidth) + x;
                memcpy(drow + (size_t)x * 4, srow + (size_t)(X * p->srcWidth / total) * 4, 4);
            }
        }
    return NORMAL;
}

/* Fades the ink (255 - value) linearly to nothing across the overlap on the given side(s). */
static int process(uint8_t *img, const uint16_t *icc, const uint16_t *lut, uint32_t ov, uint32_t w, uint32_t h, int lhs, int rhs)
{
    int r;
    uint32_t x, y, c;
    if (!img || !w || !h || ov >= w) return ERR_PARAM;
    if (icc && (r = check_table(icc, ERR_ICCTBLFILE_OPEN, ERR_ICCTBLFILE_NODATA)) != NORMAL) return r;
    if ((r = check_table(lut, ERR_LUTFILE_OPEN, ERR_LUTFILE_NODATA)) != NORMAL) return r;
    for (y = 0; y < h; y++)
        for (x = 0; x < ov; x++) {
            double f = (x + 0.5) / ov;
            for (int side = 0; side < 2; side++) {
                if (!(side ? rhs : lhs)) continue;
                uint8_t *px = img + ((size_t)y * w + (side ? w - 1 - x : x)) * 4;
                for (c = 0; c < 3; c++) px[c] = (uint8_t)(255 - (255 - px[c]) * f + 0.5);
            }
        }
    return NORMAL;
}

int PP_ProcessLhs(uint8_t *img, const uint16_t *icc, const uint16_t *lut, uint32_t ov, uint32_t w, uint32_t h) { return process(img, icc, lut, ov, w, h, 1, 0); }
int PP_ProcessRhs(uint8_t *img, const uint16_t *icc, const uint16_t *lut, uint32_t ov, uint32_t w, uint32_t h) { return process(img, icc, lut, ov, w, h, 0, 1); }
int PP_ProcessBoth(uint8_t *img, const uint16_t *icc, const uint16_t *lut, uint32_t ov, uint32_t w, uint32_t h) { return process(img, icc, lut, ov, w, h, 1, 1); }

/* ---- spooler ---- */
typedef struct { char *pPrinterName; char *pPortName; int Attributes, DeviceNotSelectedTimeout, TransmissionRetryTimeout; } PRINTER_INFO_5;
typedef struct { char name[512]; int index; } Handle;

int OpenPrinterW(const uint16_t *name, void **hPrinter, void *pd)
{
    char want[512], line[1024];
    int idx = 0, found = -1;
    FILE *f;
    (void)pd;
    if (!name || !hPrinter) return 0;
    to_path(name, want, sizeof want);
    f = popen("LC_ALL=C lpstat -v 2>/dev/null", "r");
    if (!f) return 0;
    while (fgets(line, sizeof line, f)) {
        char *colon;
        if (strncmp(line, "device for ", 11) != 0 || !(colon = strstr(line + 11, ": "))) continue;
        *colon = 0;
        if (found < 0 && strcmp(line + 11, want) == 0) found = idx;
        idx++;
    }
    pclose(f);
    if (found < 0) return 0;
    Handle *h = calloc(1, sizeof *h);
    strcpy(h->name, want);
    h->index = found;
    *hPrinter = h;
    return 1;
}

int GetPrinterA(void *hPrinter, int level, uint8_t *buf, int cbBuf, int *pcbNeeded)
{
    Handle *h = hPrinter;
    char port[16];
    int need;
    if (!h || level != 5) return 0;
    snprintf(port, sizeof port, "USB%03d", h->index + 1);
    need = (int)(sizeof(PRINTER_INFO_5) + strlen(h->name) + 1 + strlen(port) + 1);
    if (pcbNeeded) *pcbNeeded = need;
    if (!buf || cbBuf < need) return 0;
    PRINTER_INFO_5 *pi = (PRINTER_INFO_5 *)buf;
    char *s = (char *)(pi + 1);
    memset(pi, 0, sizeof *pi);
    pi->pPrinterName = strcpy(s, h->name);
    pi->pPortName = strcpy(s + strlen(h->name) + 1, port);
    return 1;
}

int GetPrinter(void *h, int level, uint8_t *buf, int cbBuf, int *pcbNeeded) { return GetPrinterA(h, level, buf, cbBuf, pcbNeeded); }

int ClosePrinter(void *hPrinter) { free(hPrinter); return 1; }

int lstrlenA(const char *s) { return s ? (int)strlen(s) : 0; }
