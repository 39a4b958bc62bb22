/*
 * Stand-in for Windows' kernel32.dll named-pipe calls, for running the program under Mono.
 * The pipe \\.\pipe\NAME is a FIFO named NAME in the folder that IEM_PIPE_DIR names (/tmp when
 * it is unset), so any program can use the pipe API: printf 'play build' > /tmp/instantelevatormusic
 * As on a message pipe, one read takes what one write of a client carried.
 * Mono's FileStream takes only handles that Mono registered, so each handle handed back is
 * opened through Mono's own System.IO.MonoIO.Open, called through the embedding API of the
 * mono process that loads this library, on the P/Invoke's own thread; the handle is the file
 * descriptor.
 * - CreateNamedPipeW makes the FIFO and answers a scratch file beside it.
 * - ConnectNamedPipe waits for a client, puts the bytes of its write in the scratch file and
 *   rewinds it; the listener reads the command from it and writes its answer after it.
 * - CreateFileW opens the FIFO for writing, or fails with ERROR_FILE_NOT_FOUND when no
 *   listener has it open.
 */
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/stat.h>
#include <unistd.h>
#include <mono/jit/jit.h>
#include <mono/metadata/debug-helpers.h>

#define INVALID_HANDLE_VALUE ((intptr_t)-1)
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_CALL_NOT_IMPLEMENTED 120

/* FileMode, FileAccess and FileShare values of System.IO */
#define MODE_OPEN 3
#define ACCESS_WRITE 2
#define ACCESS_READ_WRITE 3
#define SHARE_READ_WRITE 3

/* Exported by mono but not in its headers: a P/Invoke runs GC-safe, calls into the runtime don't. */
void *mono_threads_enter_gc_unsafe_region(void **stackdata);
void mono_threads_exit_gc_unsafe_region(void *cookie, void **stackdata);

static __thread unsigned last_error;
/* The FIFO of the pipe this process listens on: the program makes one. */
static char listened_fifo[PATH_MAX];

/* A handle that Mono's FileStream accepts, for the file at path. */
static intptr_t mono_open(const char *path, int mode, int access)
{
    void *stackdata;
    void *cookie = mono_threads_enter_gc_unsafe_region(&stackdata);
    /* The caller's domain: a test host runs the program in an AppDomain of its own. */
    MonoDomain *domain = mono_domain_get();
    MonoClass *monoio = mono_class_from_name(mono_get_corlib(), "System.IO", "MonoIO");
    MonoMethodDesc *desc = mono_method_desc_new("System.IO.MonoIO:Open(string,System.IO.FileMode,System.IO.FileAccess,"
                                                "System.IO.FileShare,System.IO.FileOptions,System.IO.MonoIOError&)", 1);
    MonoMethod *open_method = mono_method_desc_search_in_class(desc, monoio);
    mono_method_desc_free(desc);
    int share = SHARE_READ_WRITE, options = 0, error = 0;
    void *args[] = { mono_string_new(domain, path), &mode, &access, &share, &options, &error };
    MonoObject *exception = NULL;
    MonoObject *result = mono_runtime_invoke(open_method, NULL, args, &exception);
    intptr_t handle = exception ? INVALID_HANDLE_VALUE : *(intptr_t *)mono_object_unbox(result);
    mono_threads_exit_gc_unsafe_region(cookie, &stackdata);
    return handle;
}

/* The FIFO that stands for \\.\pipe\NAME. */
static void fifo_path(const uint16_t *pipe_name, char *path)
{
    char name[256];
    size_t length = 0;
    for (const uint16_t *c = pipe_name; *c; c++) {
        if (*c == '\\')
            length = 0;
        else if (length < sizeof name - 1)
            name[length++] = (char)*c;
    }
    name[length] = 0;
    const char *folder = getenv("IEM_PIPE_DIR");
    snprintf(path, PATH_MAX, "%s/%s", folder ? folder : "/tmp", name);
}

intptr_t CreateFileW(const uint16_t *name, unsigned access, unsigned share, void *security,
                     unsigned disposition, unsigned flags, intptr_t template_file)
{
    char path[PATH_MAX];
    fifo_path(name, path);
    int fifo = open(path, O_WRONLY | O_NONBLOCK);
    if (fifo < 0) {
        last_error = ERROR_FILE_NOT_FOUND;
        return INVALID_HANDLE_VALUE;
    }
    char self[64];
    snprintf(self, sizeof self, "/proc/self/fd/%d", fifo);
    intptr_t handle = mono_open(self, MODE_OPEN, ACCESS_WRITE);
    close(fifo);
    if (handle == INVALID_HANDLE_VALUE)
        last_error = ERROR_FILE_NOT_FOUND;
    return handle;
}

intptr_t CreateNamedPipeW(const uint16_t *name, unsigned open_mode, unsigned pipe_mode, unsigned max_instances,
                          unsigned out_size, unsigned in_size, unsigned timeout, void *security)
{
    char scratch[PATH_MAX + 8];
    fifo_path(name, listened_fifo);
    if (mkfifo(listened_fifo, 0600) != 0 && errno != EEXIST) {
        last_error = ERROR_CALL_NOT_IMPLEMENTED;
        return INVALID_HANDLE_VALUE;
    }
    snprintf(scratch, sizeof scratch, "%s.XXXXXX", listened_fifo);
    int made = mkstemp(scratch);
    if (made < 0) {
        last_error = ERROR_CALL_NOT_IMPLEMENTED;
        return INVALID_HANDLE_VALUE;
    }
    close(made);
    intptr_t handle = mono_open(scratch, MODE_OPEN, ACCESS_READ_WRITE);
    unlink(scratch);
    if (handle == INVALID_HANDLE_VALUE)
        last_error = ERROR_CALL_NOT_IMPLEMENTED;
    return handle;
}

int ConnectNamedPipe(intptr_t pipe, void *overlapped)
{
    char message[4096];
    int fifo = open(listened_fifo, O_RDONLY);
    if (fifo < 0) {
        last_error = ERROR_INVALID_HANDLE;
        return 0;
    }
    ssize_t length = read(fifo, message, sizeof message);
    close(fifo);
    if (length < 0)
        length = 0;
    if (ftruncate(pipe, 0) != 0 || write(pipe, message, length) != length || lseek(pipe, 0, SEEK_SET) != 0) {
        last_error = ERROR_INVALID_HANDLE;
        return 0;
    }
    return 1;
}

unsigned GetLastError(void)
{
    return last_error;
}
