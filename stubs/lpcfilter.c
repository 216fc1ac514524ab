/*
 * Stand-in, not the real thing: a plain replacement for the \\.\lpcfilter firmware driver and the
 * Windows calls that IoOperate imports (kernel32, user32, advapi32), so that Operate runs under Mono
 * on Linux. Settings live in memory for the life of the process; nothing touches real firmware, and
 * ExitWindowsEx only reports the request on stderr.
 */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;
#define LPC_HANDLE ((void *)0x4C504346) /* far above any file descriptor Mono keeps */
#define CODE(fn) (0x80000000u | ((fn) << 2))
#define ACCEPTED 129
#define REFUSED 1

/* Requests that store one value in byte 1: set code, get code, factory value. */
static struct { unsigned set, get; unsigned char value; } settings[] = {
    {CODE(0x802), CODE(0x803), 0}, /* language */
    {CODE(0x80C), CODE(0x80D), 0}, /* SATA */
    {CODE(0x80E), CODE(0x80F), 1}, /* LAN: bit 1 LAN off, bit 0 wake */
    {CODE(0x810), CODE(0x811), 1}, /* legacy USB */
    {CODE(0x812), CODE(0x813), 0}, /* keyboard wake-up */
    {CODE(0x814), CODE(0x815), 1}, /* display */
    {CODE(0x816), CODE(0x817), 1}, /* button: bit 1 beep off, bit 0 buttons */
    {CODE(0x81C), CODE(0x81D), 0}, /* fast boot */
    {CODE(0x81E), CODE(0x81F), 0}, /* panel power-on */
    {CODE(0x82C), CODE(0x82B), 1}, /* Fn key mode */
    {CODE(0x82F), CODE(0x82E), 0}, /* SVPW error times */
    {CODE(0x832), CODE(0x833), 1}, /* USB 3.0 */
};

/* user (0) and admin (1) passwords: length and scan codes */
static struct { int set; unsigned char len, codes[12]; } passwords[2];
static unsigned char boot[8] = {0x01, 0x02, 0x08, 0x03, 0x04, 0x3f, 0x3f, 0x3f};
static unsigned char owner[512];
static unsigned owner_len;

void *CreateFileW(const unsigned short *name, unsigned access, unsigned share, void *security,
                  unsigned disposition, unsigned flags, void *template_file)
{
    const char *device = "\\\\.\\lpcfilter";
    size_t i;
    for (i = 0; device[i] && name[i] == (unsigned char)device[i]; i++)
        ;
    if (device[i] == 0 && name[i] == 0)
        return LPC_HANDLE;
    errno = 2; /* ERROR_FILE_NOT_FOUND, read back through SetLastError */
    return (void *)-1;
}

static int password_request(unsigned fn, const unsigned char *in, int in_size)
{
    int which = (fn - 0x804) & 1;
    unsigned char len = in[0];
    if (fn >= 0x808) { /* clear */
        passwords[which].set = 0;
        return ACCEPTED;
    }
    if (len > sizeof passwords[0].codes || in_size < 3 + len)
        return REFUSED;
    if (fn <= 0x805) { /* write */
        passwords[which].set = 1;
        passwords[which].len = len;
        memcpy(passwords[which].codes, in + 3, len);
        return ACCEPTED;
    }
    return passwords[which].set && passwords[which].len == len &&
           memcmp(passwords[which].codes, in + 3, len) == 0 ? ACCEPTED : REFUSED;
}

BOOL DeviceIoControl(void *device, unsigned code, const unsigned char *in, int in_size,
                     unsigned char *out, int out_size, int *returned, void *overlapped)
{
    unsigned fn = (code >> 2) & 0xFFF;
    const char *text;
    size_t i;
    if (device != LPC_HANDLE || (code & 0xFFFF0003u) != 0x80000000u || in_size < 3 || out_size < 15)
        return 0;
    memset(out, 0, out_size);
    *returned = out_size;
    out[2] = ACCEPTED;
    for (i = 0; i < sizeof settings / sizeof settings[0]; i++) {
        if (code == settings[i].set)
            settings[i].value = in[1];
        if (code == settings[i].get)
            out[1] = settings[i].value;
        if (code == settings[i].set || code == settings[i].get)
            return 1;
    }
    switch (fn) {
    case 0x804: case 0x805: case 0x806: case 0x807: case 0x808: case 0x809:
        out[2] = password_request(fn, in, in_size);
        return 1;
    case 0x80A:
        if (in_size < 11)
            return 0;
        memcpy(boot, in + 3, sizeof boot);
        return 1;
    case 0x80B:
        memcpy(out + 3, boot, sizeof boot);
        return 1;
    case 0x81B:
        text = getenv("LPCFILTER_USERABLE");
        out[1] = (unsigned char)(text ? atoi(text) : 0);
        return 1;
    case 0x820:
        out[1] = (unsigned char)((passwords[1].set << 1) | passwords[0].set);
        return 1;
    case 0x829:
        text = getenv("LPCFILTER_EC_VERSION");
        if (!text)
            text = "105";
        out[6] = 0xFF;
        memcpy(out + 3, text, strlen(text) < 4 ? strlen(text) : 4);
        return 1;
    case 0x82D: /* commit the settings */
        return 1;
    case 0x830:
        i = in[0] | in[1] << 8;
        if (i > sizeof owner || in_size < 3 + (int)i)
            return 0;
        owner_len = (unsigned)i;
        memcpy(owner, in + 3, owner_len);
        return 1;
    case 0x831:
        if (out_size < 3 + (int)owner_len)
            return 0;
        out[0] = owner_len & 0xFF;
        out[1] = owner_len >> 8;
        memcpy(out + 3, owner, owner_len);
        return 1;
    }
    return 0;
}

int GetSystemFirmwareTable(unsigned provider, unsigned table_id, unsigned char *buffer, int size)
{
    const char *name = getenv("SMBIOS_TABLE");
    FILE *file;
    int length;
    if (provider != 0x52534D42u) /* 'RSMB' */
        return 0;
    file = fopen(name ? name : "/sys/firmware/dmi/tables/DMI", "rb");
    if (!file)
        return 0;
    /* sysfs files report no size, so the table is read through once to measure it */
    for (length = 0; fgetc(file) != EOF; length++)
        ;
    if (buffer && size >= 8 + length) {
        memset(buffer, 0, 8);
        rewind(file);
        length = (int)fread(buffer + 8, 1, length, file);
        memcpy(buffer + 4, &length, 4);
    }
    fclose(file);
    return 8 + length;
}

void *GetKeyboardLayout(int thread_id)
{
    return (void *)0x04090409; /* en-US */
}

short VkKeyScanExW(unsigned short ch, void *layout)
{
    if (ch >= 'a' && ch <= 'z')
        return (short)(ch - 'a' + 'A');
    if (ch >= 'A' && ch <= 'Z')
        return (short)(ch | 0x100); /* shift */
    if (ch >= '0' && ch <= '9')
        return (short)ch;
    return -1;
}

unsigned MapVirtualKeyW(unsigned code, unsigned map_type)
{
    /* set-1 scan codes of the keyboard rows, starting at 1-key, Q, A and Z */
    static const struct { const char *keys; unsigned first; } rows[] = {
        {"1234567890", 0x02}, {"QWERTYUIOP", 0x10}, {"ASDFGHJKL", 0x1E}, {"ZXCVBNM", 0x2C}};
    size_t i;
    const char *at;
    for (i = 0; map_type == 0 && code != 0 && i < sizeof rows / sizeof rows[0]; i++)
        if (code < 0x80 && (at = strchr(rows[i].keys, (int)code)))
            return rows[i].first + (unsigned)(at - rows[i].keys);
    return 0;
}

void *GetCurrentProcess(void)
{
    return (void *)-1;
}

BOOL OpenProcessToken(void *process, unsigned access, void **token)
{
    *token = (void *)0x70;
    return 1;
}

BOOL LookupPrivilegeValueW(const unsigned short *system, const unsigned short *name, long long *luid)
{
    *luid = 19; /* SE_SHUTDOWN_PRIVILEGE */
    return 1;
}

BOOL AdjustTokenPrivileges(void *token, BOOL disable_all, void *state, unsigned length, void *previous,
                           unsigned *returned)
{
    return 1;
}

BOOL ExitWindowsEx(unsigned flags, unsigned reason)
{
    fprintf(stderr, "ExitWindowsEx %u\n", flags);
    return 1;
}
