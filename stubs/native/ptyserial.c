/*
 * 替身用的垫片（不是厂家库）：串口屏（LedDED533、Led1159B）在 Mono 下打开 socat 建的 pty 作为串口。
 * Mono 6.8 的 SerialPort.Open 以 ioctl(TIOCMGET/TIOCMSET) 读写 DTR/RTS，Linux 的 pty 没有这两条线（答 ENOTTY），于是打开失败。
 * 以 LD_PRELOAD 预加载 libptyserial.so：这几个 ioctl 答 ENOTTY 时当作没有线路信号的串口（读到 0，设置成功），其余原样交给 libc。
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
