/*
 * Stand-in for the ARM unit, written for this project: an LD_PRELOAD helper.
 *
 * Mono's SerialPort.Open sets and reads the modem lines (DTR, RTS) with
 * TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC. A pseudo-terminal refuses those with
 * ENOTTY, so the port would not open on the stand-in's pty. This wraps
 * ioctl(): a modem-line request on a terminal that answers ENOTTY is answered
 * here from a small per-descriptor table (lines start as DTR, RTS, CTS, DSR
 * and CD on). Mono sets a rate with no Bxxx constant (576000) through
 * TIOCGSERIAL/TIOCSSERIAL, which a pty refuses too: those are answered with a
 * plain serial_struct and accepted. Every other request goes to the real
 * ioctl unchanged.
 *
 * Build: gcc -shared -fPIC -O2 -o stubs/build/ptyserial.so stubs/ptyserial.c -ldl
 * Use:   LD_PRELOAD=$PWD/stubs/build/ptyserial.so mono src/bin/Debug/net48/NorleNor.exe
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <linux/serial.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

#define MAX_FDS 1024
#define LINES_DEFAULT (TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD)

typedef int (*ioctl_fn)(int, unsigned long, ...);

static int lines[MAX_FDS];
static unsigned char known[MAX_FDS];

static int is_modem_request(unsigned long request)
{
    return request == TIOCMGET || request == TIOCMSET ||
           request == TIOCMBIS || request == TIOCMBIC;
}

/* TIOCGSERIAL gives a serial_struct with a usable base rate; TIOCSSERIAL is accepted. */
static int fake_serial(unsigned long request, struct serial_struct *ser)
{
    if (ser == NULL) {
        errno = EFAULT;
        return -1;
    }
    if (request == TIOCGSERIAL) {
        memset(ser, 0, sizeof(*ser));
        ser->type = PORT_UNKNOWN;
        ser->baud_base = 1500000;
        ser->custom_divisor = 1;
    }
    return 0;
}

/* Answers one modem-line request from the table; returns 0 or -1 with errno. */
static int fake_modem(int fd, unsigned long request, int *arg)
{
    if (arg == NULL) {
        errno = EFAULT;
        return -1;
    }
    if (fd < 0 || fd >= MAX_FDS) {
        errno = ENOTTY;
        return -1;
    }
    if (!known[fd]) {
        known[fd] = 1;
        lines[fd] = LINES_DEFAULT;
    }
    switch (request) {
    case TIOCMGET:
        *arg = lines[fd];
        break;
    case TIOCMSET:
        lines[fd] = *arg;
        break;
    case TIOCMBIS:
        lines[fd] |= *arg;
        break;
    case TIOCMBIC:
        lines[fd] &= ~*arg;
        break;
    }
    /* The far end always shows itself present. */
    lines[fd] |= TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
    return 0;
}

int ioctl(int fd, unsigned long request, ...)
{
    static ioctl_fn real_ioctl;
    va_list ap;
    void *arg;
    int saved, rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (real_ioctl == NULL)
        real_ioctl = (ioctl_fn)dlsym(RTLD_NEXT, "ioctl");
    if (real_ioctl == NULL) {
        errno = ENOSYS;
        return -1;
    }

    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY) {
        saved = errno;
        if (is_modem_request(request) && isatty(fd))
            return fake_modem(fd, request, (int *)arg);
        if ((request == TIOCGSERIAL || request == TIOCSSERIAL) && isatty(fd))
            return fake_serial(request, (struct serial_struct *)arg);
        errno = saved;
    }
    return rc;
}
