/*
 * Stand-in for Windows' user32.dll: a desktop read from a text file, for running the program
 * under Mono. It answers the user32 calls that InstantElevatorMusic.External.Native declares.
 *
 * The file is named by the environment variable IEM_DESKTOP and read again on every call, so
 * windows can be opened and closed while the program runs. One window a line:
 *
 *   handle|parent|pid|visible|class|title|left,top,right,bottom|pos,min,max
 *
 * parent is 0 for a top-level window; the rectangle and the progress fields may be left out.
 * Lines starting with # are skipped. The first visible top-level window is the foreground
 * window. No file, or an empty one, is an empty desktop. Text is taken as 8-bit characters.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef intptr_t HWND;
typedef uint16_t WCHAR;
typedef int (*WNDENUMPROC)(HWND, intptr_t);
typedef struct { int left, top, right, bottom; } RECT;

#define MAX_WINDOWS 256
#define PBM_GETRANGE 0x407
#define PBM_GETPOS 0x408

typedef struct {
    HWND handle, parent;
    unsigned pid;
    int visible;
    char cls[257], title[512];
    RECT rect;
    int pos, min, max;
} Window;

typedef struct { int count; Window w[MAX_WINDOWS]; } Desktop;

/* Copies the text up to the next '|' (or the line's end) into out and returns what follows. */
static char *field(char *s, char *out, size_t size)
{
    size_t n = strcspn(s, "|\r\n");
    if (out) {
        size_t m = n < size - 1 ? n : size - 1;
        memcpy(out, s, m);
        out[m] = 0;
    }
    return s[n] == '|' ? s + n + 1 : s + n;
}

static Desktop *load(void)
{
    Desktop *d = calloc(1, sizeof(Desktop));
    const char *path = getenv("IEM_DESKTOP");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[1024], num[64];
    if (!f)
        return d;
    while (d->count < MAX_WINDOWS && fgets(line, sizeof line, f)) {
        Window *w = &d->w[d->count];
        char *s = line;
        if (line[0] == '#' || strspn(line, " \t\r\n") == strlen(line))
            continue;
        s = field(s, num, sizeof num); w->handle = strtoll(num, NULL, 0);
        s = field(s, num, sizeof num); w->parent = strtoll(num, NULL, 0);
        s = field(s, num, sizeof num); w->pid = strtoul(num, NULL, 0);
        s = field(s, num, sizeof num); w->visible = atoi(num);
        s = field(s, w->cls, sizeof w->cls);
        s = field(s, w->title, sizeof w->title);
        s = field(s, num, sizeof num);
        sscanf(num, "%d,%d,%d,%d", &w->rect.left, &w->rect.top, &w->rect.right, &w->rect.bottom);
        field(s, num, sizeof num);
        sscanf(num, "%d,%d,%d", &w->pos, &w->min, &w->max);
        if (w->handle)
            d->count++;
    }
    fclose(f);
    return d;
}

static Window *find(Desktop *d, HWND h)
{
    for (int i = 0; h && i < d->count; i++)
        if (d->w[i].handle == h)
            return &d->w[i];
    return NULL;
}

static int is_descendant(Desktop *d, Window *w, HWND ancestor)
{
    for (int depth = 0; w && depth < MAX_WINDOWS; depth++) {
        if (w->parent == ancestor)
            return 1;
        w = find(d, w->parent);
    }
    return 0;
}

static int equals_wide(const char *s, const WCHAR *ws)
{
    while (*s && *ws && (unsigned char)*s == *ws)
        s++, ws++;
    return *s == 0 && *ws == 0;
}

static int copy_wide(const char *s, WCHAR *out, int max)
{
    int n = 0;
    if (!out || max <= 0)
        return 0;
    while (s[n] && n < max - 1) {
        out[n] = (unsigned char)s[n];
        n++;
    }
    out[n] = 0;
    return n;
}

HWND GetForegroundWindow(void)
{
    Desktop *d = load();
    HWND h = 0;
    for (int i = 0; i < d->count && !h; i++)
        if (d->w[i].parent == 0 && d->w[i].visible)
            h = d->w[i].handle;
    free(d);
    return h;
}

/* Walks the windows in file order; the callback may call back into this library. */
static int enumerate(HWND parent, WNDENUMPROC proc, intptr_t lparam)
{
    Desktop *d = load();
    for (int i = 0; i < d->count; i++) {
        Window *w = &d->w[i];
        int wanted = parent ? is_descendant(d, w, parent) : w->parent == 0;
        if (wanted && !proc(w->handle, lparam))
            break;
    }
    free(d);
    return 1;
}

int EnumWindows(WNDENUMPROC proc, intptr_t lparam)
{
    return enumerate(0, proc, lparam);
}

/* A null parent enumerates the top-level windows, as EnumWindows does. */
int EnumChildWindows(HWND parent, WNDENUMPROC proc, intptr_t lparam)
{
    return enumerate(parent, proc, lparam);
}

/* Top-level windows only; a null title matches any title, an empty one only an empty one. */
HWND FindWindowW(const WCHAR *cls, const WCHAR *title)
{
    Desktop *d = load();
    HWND h = 0;
    for (int i = 0; i < d->count && !h; i++) {
        Window *w = &d->w[i];
        if (w->parent == 0 && (!cls || equals_wide(w->cls, cls)) && (!title || equals_wide(w->title, title)))
            h = w->handle;
    }
    free(d);
    return h;
}

HWND GetParent(HWND h)
{
    Desktop *d = load();
    Window *w = find(d, h);
    HWND parent = w ? w->parent : 0;
    free(d);
    return parent;
}

/* Visible only when the window and every ancestor are. */
int IsWindowVisible(HWND h)
{
    Desktop *d = load();
    Window *w = find(d, h);
    int visible = w != NULL;
    for (int depth = 0; w && depth < MAX_WINDOWS; depth++) {
        visible = visible && w->visible;
        w = find(d, w->parent);
    }
    free(d);
    return visible;
}

intptr_t SendMessageW(HWND h, unsigned msg, intptr_t wparam, intptr_t lparam)
{
    Desktop *d = load();
    Window *w = find(d, h);
    intptr_t result = 0;
    if (w && msg == PBM_GETPOS) {
        result = w->pos;
    } else if (w && msg == PBM_GETRANGE) {
        if (lparam) {
            ((int *)lparam)[0] = w->min;
            ((int *)lparam)[1] = w->max;
        }
        result = wparam ? w->min : w->max;
    }
    free(d);
    return result;
}

int GetClassNameW(HWND h, WCHAR *out, int max)
{
    Desktop *d = load();
    Window *w = find(d, h);
    int n = w ? copy_wide(w->cls, out, max) : 0;
    free(d);
    return n;
}

int GetWindowTextLengthW(HWND h)
{
    Desktop *d = load();
    Window *w = find(d, h);
    int n = w ? (int)strlen(w->title) : 0;
    free(d);
    return n;
}

int GetWindowTextW(HWND h, WCHAR *out, int max)
{
    Desktop *d = load();
    Window *w = find(d, h);
    int n = w ? copy_wide(w->title, out, max) : copy_wide("", out, max);
    free(d);
    return n;
}

int GetWindowRect(HWND h, RECT *rect)
{
    Desktop *d = load();
    Window *w = find(d, h);
    if (w)
        *rect = w->rect;
    free(d);
    return w != NULL;
}

unsigned GetWindowThreadProcessId(HWND h, unsigned *pid)
{
    Desktop *d = load();
    Window *w = find(d, h);
    unsigned id = w ? w->pid : 0;
    if (pid)
        *pid = id;
    free(d);
    return id;
}
