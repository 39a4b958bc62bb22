/*
 * Stand-in for Windows' kernel32.dll named-pipe calls, for running the program under Mono.
 * Mono's FileStream can't use a handle that native code opened, so no pipe data could reach
 * IEMPipe here: this answers as a host where no named pipe can be made or found, as Windows
 * does when a pipe can't be created. IEMPipe's listener then ends and SendCommand returns.
 */
#include <stdint.h>

#define INVALID_HANDLE_VALUE ((intptr_t)-1)
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_CALL_NOT_IMPLEMENTED 120

static __thread unsigned last_error;

intptr_t CreateFileW(const uint16_t *name, unsigned access, unsigned share, void *security,
                     unsigned disposition, unsigned flags, intptr_t template_file)
{
    last_error = ERROR_FILE_NOT_FOUND;
    return INVALID_HANDLE_VALUE;
}

intptr_t CreateNamedPipeW(const uint16_t *name, unsigned open_mode, unsigned pipe_mode, unsigned max_instances,
                          unsigned out_size, unsigned in_size, unsigned timeout, void *security)
{
    last_error = ERROR_CALL_NOT_IMPLEMENTED;
    return INVALID_HANDLE_VALUE;
}

int ConnectNamedPipe(intptr_t pipe, void *overlapped)
{
    last_error = ERROR_INVALID_HANDLE;
    return 0;
}

unsigned GetLastError(void)
{
    return last_error;
}
