/*
 * Stand-in for a serial device's modem lines, loaded with LD_PRELOAD. Devices here are socat pty
 * pairs; Mono's SerialPort sets and reads DTR/RTS and the modem status with ioctls that a pty
 * refuses, so Open fails. This library lets those modem-line ioctls succeed on a terminal that
 * refuses them and passes every other call on untouched.
 * Built by stubs/Stubs.csproj with: gcc -shared -fPIC modemlines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int rc = real_ioctl(fd, request, arg);
    if (rc == -1 && (errno == ENOTTY || errno == EINVAL) && isatty(fd)
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        /* A pty has no modem lines: report the status lines as raised. */
        if (request == TIOCMGET)
            *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
        return 0;
    }
    return rc;
}
