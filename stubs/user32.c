/*
 * Stand-in for Windows' user32.dll, built as libuser32.so beside SmartReports.exe when the
 * build is not on Windows. Only the two calls that NativeMethods makes are here.
 */
#include <stdint.h>

/* The same id, in 0xC000 to 0xFFFF, for the same string in every process (an FNV-1a hash). */
int RegisterWindowMessage(const char *message)
{
    uint32_t hash = 2166136261u;
    for (const unsigned char *c = (const unsigned char *)message; *c; c++)
    {
        hash = (hash ^ *c) * 16777619u;
    }
    return 0xC000 + (int)(hash % 0x4000);
}

/* No window of another process can be reached here, so nothing is posted. */
int PostMessage(void *hwnd, int msg, void *wparam, void *lparam)
{
    return 0;
}
