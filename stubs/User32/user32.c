/* Stand-in for the Windows window-manager library user32.dll, for the entry points that
 * Garrolor.Coe's ProcessFocus calls. The host here has no windows: there is no foreground window,
 * and GetWindowRect fails for every handle as Windows does for a handle that names no window
 * (FALSE, the rectangle left as it was). */
#include <stdint.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

void *GetForegroundWindow(void)
{
    return 0;
}

int32_t GetWindowRect(void *hwnd, RECT *rect)
{
    (void)hwnd;
    (void)rect;
    return 0;
}
