/*
 * 原生替身共用：把一次调用记成一行，写进环境变量 env 指的文件（追加），没有设置时写到 stderr。
 */
#ifndef STUB_RECORD_H
#define STUB_RECORD_H
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

static void record_to(const char *env, const char *fmt, ...)
{
    const char *path = getenv(env);
    FILE *f = path && *path ? fopen(path, "a") : stderr;
    va_list ap;
    if (!f) return;
    va_start(ap, fmt);
    vfprintf(f, fmt, ap);
    va_end(ap);
    fputc('\n', f);
    if (f != stderr) fclose(f); else fflush(f);
}

#define S(p) ((p) ? (p) : "")
#endif
