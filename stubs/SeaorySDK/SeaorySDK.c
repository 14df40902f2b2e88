/* Stand-in for SeaorySDK.dll, the Seaory card printer SDK with its contactless (NFC) encoder,
 * a device that can't be had here. Built with gcc by SeaorySDK.targets into a native library
 * named SeaorySDK.dll beside the program, so 007's NfcReader [DllImport("./SeaorySDK.dll")]
 * loads it under Mono. It keeps what a card in the encoder would hold: SOY_PR_ExecCommandA(…, 2)
 * puts the printer in NFC mode (1 = reader mode), SOY_SC_Init opens the encoder only in NFC
 * mode, SOY_SC_Card_n finds the card, SOY_SC_Write stores 4-byte pages on it and SOY_SC_Read
 * gives them back. Only the entry points the program calls (and Read) are here. */
#include <stdint.h>
#include <string.h>

#define PAGES 135                 /* NTAG215: 135 pages of 4 bytes */
#define HANDLE 0x5E0              /* the one encoder handle */

static int printer_mode = 1;      /* 1 = reader, 2 = NFC encoder */
static int open_handle = 0;
static int card_selected = 0;
static uint8_t card[PAGES][4];
static const uint8_t uid[7] = { 0x04, 0x5E, 0x0A, 0x12, 0x34, 0x56, 0x80 };

int SOY_PR_ExecCommandA(const char *printer, int command)
{
    if (printer == 0 || printer[0] == 0) return -1;
    if (command != 1 && command != 2) return -2;
    printer_mode = command;
    return 0;
}

int SOY_SC_Init(short port)
{
    if (port <= 0 || printer_mode != 2) return -1;
    open_handle = HANDLE;
    card_selected = 0;
    return open_handle;
}

short SOY_SC_Exit(int handle)
{
    if (handle != open_handle || handle == 0) return -1;
    open_handle = 0;
    card_selected = 0;
    return 0;
}

short SOY_SC_Reset(intptr_t hDev, unsigned short msec)
{
    if (hDev != open_handle || hDev == 0) return -1;
    card_selected = 0;            /* RF field off: the card has to be found again */
    return 0;
}

short SOY_SC_Card_n(intptr_t hDev, uint8_t mode, uint32_t *snrLen, uint8_t *snr)
{
    if (hDev != open_handle || hDev == 0) return -1;
    memcpy(snr, uid, sizeof uid);
    *snrLen = sizeof uid;
    card_selected = 1;
    return 0;
}

short SOY_SC_Write(intptr_t hDev, int addr, const uint8_t *data)
{
    if (hDev != open_handle || hDev == 0) return -1;
    if (!card_selected) return -3;
    if (addr < 0 || addr >= PAGES) return -4;
    memcpy(card[addr], data, 4);
    return 0;
}

short SOY_SC_Read(intptr_t hDev, uint8_t addr, uint8_t *data)
{
    if (hDev != open_handle || hDev == 0) return -1;
    if (!card_selected) return -3;
    if (addr >= PAGES) return -4;
    memcpy(data, card[addr], 4);
    return 0;
}
