/* Stand-in serial helper, not part of the tool: Mono's SerialPort.Open sets DTR and RTS through
 * TIOCMGET/TIOCMSET, which a pseudo-terminal refuses (ENOTTY). Preloaded with LD_PRELOAD, this
 * answers those two ioctls on a pseudo-terminal as a port without modem lines, so that clsRS232 can
 * open the stand-in drive's link. Built by stubs/DriveStandIn/DriveStandIn.csproj. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result < 0 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET) && isatty(fd)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
