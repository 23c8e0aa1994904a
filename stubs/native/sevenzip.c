/* Stand-in for the native 7-zip archiver DLL that the game downloader ships as "SevenZipSharp.dll"
 * (the common archiver API: SevenZipSetOwnerWindowEx64 and SevenZip). Built as libSevenZipSharp.dll.so,
 * the name Mono probes for [DllImport("SevenZipSharp.dll")]. Extraction is done by libarchive.
 * SevenZip(hwnd, "x -y -o\"<dir>\" \"<archive>\"", out, size) extracts the archive, calls the callback
 * registered with SevenZipSetOwnerWindowEx64 after each file (nState 1, with an EXTRACTINGINFOEX64 filled
 * in when the registered size is 2146) and once at the end (nState 2, no struct), and returns 0, or
 * non-zero with the message in out. The callers receive the struct pointer as an int, so the struct is
 * kept below 2^31. */
#define _GNU_SOURCE
#include <archive.h>
#include <archive_entry.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>

#define FNAME_MAX32 512
#define ARCHIVE_ERR_OPEN 1   /* archive missing or not an archive */
#define ARCHIVE_ERR_WRITE 2  /* a file could not be written */
#define ARCHIVE_ERR_CANCEL 3 /* the callback returned FALSE */
#define ARCHIVE_ERR_CMD 4    /* command line not understood */

#pragma pack(push, 1)
typedef struct {
    uint32_t dwFileSize, dwWriteSize;
    char szSourceFileName[FNAME_MAX32 + 1], dummy1[3];
    char szDestFileName[FNAME_MAX32 + 1], dummy[3];
} EXTRACTINGINFO;                          /* 1040 bytes */
typedef struct {
    uint32_t dwStructSize;
    EXTRACTINGINFO exinfo;
    uint64_t llFileSize, llCompressedSize, llWriteSize;   /* offsets 1044, 1052, 1060 */
    uint32_t dwAttributes, dwCRC, uOSType;
    uint16_t wRatio;
    uint64_t ftCreateTime, ftAccessTime, ftWriteTime;
    char szMode[8];
    char szSourceFileName[FNAME_MAX32 + 1], dummy1[3];
    char szDestFileName[FNAME_MAX32 + 1], dummy2[3];  /* offset 1630 */
} EXTRACTINGINFOEX64;                      /* 2146 bytes */
#pragma pack(pop)

typedef int (*ARCHIVERPROC)(int hWnd, unsigned int uMsg, unsigned int nState, int lpEis);

static ARCHIVERPROC proc;
static uint32_t proc_size;
static EXTRACTINGINFOEX64 *info;

/* The struct must be addressable by an int: map it below 2^31. */
static EXTRACTINGINFOEX64 *low_struct(void)
{
    if (info) return info;
#ifdef MAP_32BIT
    void *p = mmap(NULL, 4096, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
    if (p != MAP_FAILED && (uintptr_t)p < 0x7fff0000u) return info = p;
    if (p != MAP_FAILED) munmap(p, 4096);
#endif
    for (uintptr_t hint = 0x10000000u; hint < 0x7fff0000u; hint += 0x01000000u) {
        void *q = mmap((void *)hint, 4096, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
        if (q == MAP_FAILED) continue;
        if ((uintptr_t)q < 0x7fff0000u) return info = q;
        munmap(q, 4096);
    }
    return NULL;
}

int SevenZipSetOwnerWindowEx64(int hWnd, ARCHIVERPROC lpArcProc, uint32_t dwStructSize)
{
    (void)hWnd;
    proc = lpArcProc;
    proc_size = dwStructSize;
    return low_struct() != NULL;
}

int SevenZipKillOwnerWindowEx64(int hWnd)
{
    (void)hWnd;
    proc = NULL;
    return 1;
}

/* Splits a command line into at most max arguments; quotes group, and are dropped. */
static int split(const char *cmd, char **argv, int max, char *buf)
{
    int n = 0;
    while (*cmd && n < max) {
        while (*cmd == ' ' || *cmd == '\t') cmd++;
        if (!*cmd) break;
        argv[n++] = buf;
        int quoted = 0;
        for (; *cmd && (quoted || (*cmd != ' ' && *cmd != '\t')); cmd++) {
            if (*cmd == '"') quoted = !quoted;
            else *buf++ = *cmd;
        }
        *buf++ = 0;
    }
    return n;
}

/* Windows separators become '/', a trailing separator is dropped. */
static void unixify(char *s)
{
    for (char *c = s; *c; c++) if (*c == '\\') *c = '/';
    size_t n = strlen(s);
    while (n > 1 && s[n - 1] == '/') s[--n] = 0;
}

static void say(char *out, int size, const char *text)
{
    if (out && size > 0) snprintf(out, (size_t)size, "%s", text);
}

static int notify(unsigned int state, int with_struct)
{
    if (!proc) return 1;
    return proc(0, 0x7fff /* WM_ARCEXTRACT */, state, with_struct ? (int)(intptr_t)info : 0);
}

int SevenZip(int hWnd, const char *szCmdLine, char *szOutput, int dwSize)
{
    (void)hWnd;
    size_t len = szCmdLine ? strlen(szCmdLine) : 0;
    char *buf = malloc(len + 1), *argv[64], msg[1200];
    int argc = split(szCmdLine ? szCmdLine : "", argv, 64, buf), overwrite = 0, rc = 0;
    const char *dir = ".", *file = NULL;
    for (int i = 1; i < argc; i++) {
        if (argv[i][0] == '-' && (argv[i][1] == 'o' || argv[i][1] == 'O')) dir = argv[i] + 2;
        else if (!strcmp(argv[i], "-y") || !strcmp(argv[i], "-Y")) overwrite = 1;
        else if (argv[i][0] != '-' && !file) file = argv[i];
    }
    if (argc < 2 || !file || (strcmp(argv[0], "x") && strcmp(argv[0], "e")) || !low_struct()) {
        say(szOutput, dwSize, "command line not understood (use: x|e [-y] -o<dir> <archive>)");
        free(buf);
        return ARCHIVE_ERR_CMD;
    }
    int flat = !strcmp(argv[0], "e");
    char *arc = strdup(file), *out = strdup(dir);
    unixify(arc);
    unixify(out);

    /* First pass: the total size, for the progress the callers show. */
    uint64_t total = 0, done = 0;
    unsigned files = 0;
    struct archive_entry *e;
    struct archive *a = archive_read_new();
    archive_read_support_filter_all(a);
    archive_read_support_format_all(a);
    if (archive_read_open_filename(a, arc, 65536) != ARCHIVE_OK) {
        snprintf(msg, sizeof msg, "cannot open archive %s: %s", file, archive_error_string(a));
        rc = ARCHIVE_ERR_OPEN;
    } else {
        while (archive_read_next_header(a, &e) == ARCHIVE_OK) total += (uint64_t)archive_entry_size(e);
    }
    archive_read_free(a);

    struct archive *w = archive_write_disk_new();
    archive_write_disk_set_options(w, ARCHIVE_EXTRACT_TIME | ARCHIVE_EXTRACT_PERM | ARCHIVE_EXTRACT_SECURE_NODOTDOT |
                                          ARCHIVE_EXTRACT_SECURE_SYMLINKS | (overwrite ? 0 : ARCHIVE_EXTRACT_NO_OVERWRITE));
    archive_write_disk_set_standard_lookup(w);
    a = archive_read_new();
    archive_read_support_filter_all(a);
    archive_read_support_format_all(a);
    if (!rc && archive_read_open_filename(a, arc, 65536) != ARCHIVE_OK) {
        snprintf(msg, sizeof msg, "cannot open archive %s: %s", file, archive_error_string(a));
        rc = ARCHIVE_ERR_OPEN;
    }
    while (!rc) {
        int r = archive_read_next_header(a, &e);
        if (r == ARCHIVE_EOF) break;
        if (r < ARCHIVE_WARN) {
            snprintf(msg, sizeof msg, "%s: %s", file, archive_error_string(a));
            rc = ARCHIVE_ERR_OPEN;
            break;
        }
        const char *name = archive_entry_pathname_utf8(e);
        if (!name) name = archive_entry_pathname(e);
        char *entry = strdup(name ? name : "");
        unixify(entry);
        if (flat && archive_entry_filetype(e) == AE_IFDIR) {
            archive_read_data_skip(a);
            free(entry);
            continue;
        }
        const char *base = flat && strrchr(entry, '/') ? strrchr(entry, '/') + 1 : entry;
        char *dest = malloc(strlen(out) + strlen(base) + 2);
        sprintf(dest, "%s/%s", out, base);
        archive_entry_copy_pathname(e, dest);
        la_int64_t esize = archive_entry_size(e);  /* a file kept (no -y) counts as done too */
        r = archive_write_header(w, e);
        if (r >= ARCHIVE_WARN && esize > 0) {
            const void *block;
            size_t size;
            la_int64_t offset;
            while ((r = archive_read_data_block(a, &block, &size, &offset)) == ARCHIVE_OK) {
                if (archive_write_data_block(w, block, size, offset) < ARCHIVE_WARN) { r = ARCHIVE_FATAL; break; }
            }
            if (r == ARCHIVE_EOF) r = ARCHIVE_OK;
        }
        if (r >= ARCHIVE_WARN) r = archive_write_finish_entry(w);
        if (r < ARCHIVE_WARN) {
            snprintf(msg, sizeof msg, "cannot write %s: %s", dest, archive_error_string(w));
            rc = ARCHIVE_ERR_WRITE;
        } else {
            files++;
            done += (uint64_t)esize;
            memset(info, 0, sizeof *info);
            if (proc_size == sizeof(EXTRACTINGINFOEX64)) {
                /* The names are given as the Windows DLL gives them: <dir>\<path in archive>. */
                char winout[FNAME_MAX32 + 1];
                snprintf(winout, sizeof winout, "%s\\%s", dir, base);
                size_t n = strlen(dir);
                if (n && (dir[n - 1] == '\\' || dir[n - 1] == '/')) snprintf(winout, sizeof winout, "%s%s", dir, base);
                for (char *c = winout + strlen(dir); *c; c++) if (*c == '/') *c = '\\';
                info->dwStructSize = proc_size;
                info->exinfo.dwFileSize = (uint32_t)total;
                info->exinfo.dwWriteSize = (uint32_t)done;
                snprintf(info->exinfo.szSourceFileName, FNAME_MAX32 + 1, "%s", file);
                snprintf(info->exinfo.szDestFileName, FNAME_MAX32 + 1, "%s", winout);
                info->llFileSize = total;
                info->llCompressedSize = (uint64_t)esize;
                info->llWriteSize = done;
                info->dwAttributes = archive_entry_filetype(e) == AE_IFDIR ? 0x10 : 0x20;
                info->wRatio = 1000;
                snprintf(info->szSourceFileName, FNAME_MAX32 + 1, "%s", file);
                snprintf(info->szDestFileName, FNAME_MAX32 + 1, "%s", winout);
            }
            if (!notify(1 /* ARCEXTRACT_INPROCESS */, 1)) {
                snprintf(msg, sizeof msg, "cancelled");
                rc = ARCHIVE_ERR_CANCEL;
            }
        }
        free(dest);
        free(entry);
    }
    archive_read_free(a);
    archive_write_free(w);
    if (!rc) {
        snprintf(msg, sizeof msg, "%u files, %llu bytes extracted to %s", files, (unsigned long long)done, dir);
        notify(2 /* ARCEXTRACT_END */, 0);
    }
    say(szOutput, dwSize, msg);
    free(arc);
    free(out);
    free(buf);
    return rc;
}
