/* Stand-in for winmm.dll's mciSendString (the Windows MCI command interface that the music player uses).
 * Built as libwinmm.dll.so, the name Mono probes for [DllImport("winmm.dll")]. There is no sound device
 * here: the device is kept as a state (file, open / playing / paused / stopped) under its alias, so
 * open, play, pause, resume, stop, seek, status ... mode|length|position, set/setaudio and close answer
 * as MCI does, without sound. Each command is appended to the file named by $STUB_MCI_LOG, if set.
 * Strings are UTF-8 (mciSendString, mciSendStringA) or UTF-16 (mciSendStringW); CharSet.Auto may hand
 * either to mciSendString, so a UTF-16 command (ASCII first letter, then 0) is recognised there. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MCIERR_UNRECOGNIZED_COMMAND 261
#define MCIERR_INVALID_DEVICE_NAME 263
#define MCIERR_MISSING_PARAMETER 273
#define MCIERR_DUPLICATE_ALIAS 289

typedef struct { char alias[1024]; char file[1024]; const char *mode; } device;
static device devs[16];

static device *find(const char *alias)
{
    for (int i = 0; i < 16; i++) if (devs[i].mode && !strcasecmp(devs[i].alias, alias)) return &devs[i];
    return NULL;
}

/* Next word of s into w (quotes group); returns the rest. */
static const char *word(const char *s, char *w, size_t size)
{
    size_t n = 0;
    int quoted = 0;
    while (*s == ' ' || *s == '\t') s++;
    for (; *s && (quoted || (*s != ' ' && *s != '\t')); s++) {
        if (*s == '"') quoted = !quoted;
        else if (n + 1 < size) w[n++] = *s;
    }
    w[n] = 0;
    return s;
}

static int run(const char *cmd, char *ret, size_t retLen)
{
    char verb[32], name[1024], arg[64];
    const char *rest = word(word(cmd, verb, sizeof verb), name, sizeof name);
    if (ret && retLen) ret[0] = 0;
    if (!*verb) return MCIERR_UNRECOGNIZED_COMMAND;
    if (!strcasecmp(verb, "open")) {
        if (!*name) return MCIERR_MISSING_PARAMETER;
        const char *alias = name;
        while (*(rest = word(rest, arg, sizeof arg)))
            if (!strcasecmp(arg, "alias")) { rest = word(rest, arg, sizeof arg); alias = arg; break; }
        if (find(alias)) return MCIERR_DUPLICATE_ALIAS;
        for (int i = 0; i < 16; i++)
            if (!devs[i].mode) {
                snprintf(devs[i].alias, sizeof devs[i].alias, "%s", alias);
                snprintf(devs[i].file, sizeof devs[i].file, "%s", name);
                devs[i].mode = "stopped";
                return 0;
            }
        return MCIERR_INVALID_DEVICE_NAME;
    }
    if (!strcasecmp(verb, "close") && !strcasecmp(name, "all")) {
        memset(devs, 0, sizeof devs);
        return 0;
    }
    device *d = find(name);
    if (!d) return strcasecmp(verb, "close") && strcasecmp(verb, "play") && strcasecmp(verb, "pause") && strcasecmp(verb, "stop") &&
                          strcasecmp(verb, "resume") && strcasecmp(verb, "status") && strcasecmp(verb, "seek") && strcasecmp(verb, "set") &&
                          strcasecmp(verb, "setaudio") ? MCIERR_UNRECOGNIZED_COMMAND : MCIERR_INVALID_DEVICE_NAME;
    if (!strcasecmp(verb, "close")) memset(d, 0, sizeof *d);
    else if (!strcasecmp(verb, "play") || !strcasecmp(verb, "resume")) d->mode = "playing";
    else if (!strcasecmp(verb, "pause")) d->mode = !strcmp(d->mode, "playing") ? "paused" : d->mode;
    else if (!strcasecmp(verb, "stop") || !strcasecmp(verb, "seek")) d->mode = "stopped";
    else if (!strcasecmp(verb, "status")) {
        word(rest, arg, sizeof arg);
        if (!*arg) return MCIERR_MISSING_PARAMETER;
        if (ret && retLen) snprintf(ret, retLen, "%s", !strcasecmp(arg, "mode") ? d->mode : "0");
    } else if (strcasecmp(verb, "set") && strcasecmp(verb, "setaudio")) return MCIERR_UNRECOGNIZED_COMMAND;
    return 0;
}

static int mci_send(const char *cmd, char *ret, unsigned retLen)
{
    int rc = run(cmd ? cmd : "", ret, retLen);
    const char *log = getenv("STUB_MCI_LOG");
    FILE *f = log && *log ? fopen(log, "a") : NULL;
    if (f) {
        fprintf(f, "mci %s -> %d\n", cmd ? cmd : "", rc);
        fclose(f);
    }
    return rc;
}

static char *from16(const uint16_t *w)
{
    size_t n = 0;
    while (w[n]) n++;
    char *s = malloc(n * 3 + 1), *p = s;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xc0 | c >> 6); *p++ = (char)(0x80 | (c & 63)); }
        else { *p++ = (char)(0xe0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 63)); *p++ = (char)(0x80 | (c & 63)); }
    }
    *p = 0;
    return s;
}

int mciSendStringW(const uint16_t *cmd, uint16_t *ret, unsigned retLen, void *hwnd)
{
    (void)hwnd;
    char *c = cmd ? from16(cmd) : NULL, r[256] = "";
    int rc = mci_send(c, r, sizeof r);
    if (ret && retLen) {  /* replies are ASCII */
        unsigned i = 0;
        for (; r[i] && i + 1 < retLen; i++) ret[i] = (unsigned char)r[i];
        ret[i] = 0;
    }
    free(c);
    return rc;
}

int mciSendStringA(const char *cmd, char *ret, unsigned retLen, void *hwnd)
{
    (void)hwnd;
    return mci_send(cmd, ret, retLen);
}

int mciSendString(const char *cmd, char *ret, unsigned retLen, void *hwnd)
{
    if (cmd && isalpha((unsigned char)cmd[0]) && cmd[1] == 0)
        return mciSendStringW((const uint16_t *)cmd, (uint16_t *)ret, retLen, hwnd);
    return mciSendStringA(cmd, ret, retLen, hwnd);
}
