/* Plain stand-in for the mouse calls of Windows' user32.dll, a device that can't be had on this
 * platform. Built into libuser32.so beside the exe, where Mono finds it for "user32.dll"; each call
 * writes the position or the button flags to standard output, starting with "[user32]". */
#include <stdio.h>

int SetCursorPos(int x, int y)
{
    printf("[user32] SetCursorPos %d,%d\n", x, y);
    fflush(stdout);
    return 1;
}

void mouse_event(int dwFlags, int dx, int dy, int cButtons, int dwExtraInfo)
{
    printf("[user32] mouse_event flags=0x%02X %d,%d\n", dwFlags, dx, dy);
    fflush(stdout);
}
