/* Stand-in for the Windows window-manager library user32.dll, for the entry points that
 * Garrolor.Coe's ProcessFocus and the add-in (PickTool, WindowUtilities, ManualTransformationForm)
 * call. The host here has no windows: there is no foreground window, and every call that names a
 * window fails as Windows does for a handle that names no window (GetWindowRect FALSE with the
 * rectangle left as it was, SetForegroundWindow and PostMessage FALSE, SetActiveWindow NULL).
 * MapVirtualKey maps a virtual-key code to its keyboard scan code (map type 0) as a US keyboard does. */
#include <stdint.h>
#include <string.h>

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

int32_t SetForegroundWindow(void *hwnd)
{
    (void)hwnd;
    return 0;
}

void *SetActiveWindow(void *hwnd)
{
    (void)hwnd;
    return 0;
}

int32_t PostMessage(void *hwnd, uint32_t msg, uint32_t wParam, uint32_t lParam)
{
    (void)hwnd; (void)msg; (void)wParam; (void)lParam;
    return 0;
}

/* Scan codes of set 1 for the keys of a US keyboard; 0 where the key has none or the map type is
 * another than virtual key to scan code. */
uint32_t MapVirtualKey(uint32_t code, uint32_t mapType)
{
    static const char *rows[] = { "1234567890", "QWERTYUIOP", "ASDFGHJKL", "ZXCVBNM" };
    static const uint32_t firsts[] = { 0x02, 0x10, 0x1E, 0x2C };
    if (mapType != 0)
        return 0;
    switch (code) {
    case 0x08: return 0x0E; /* backspace */
    case 0x09: return 0x0F; /* tab */
    case 0x0D: return 0x1C; /* enter */
    case 0x1B: return 0x01; /* escape */
    case 0x20: return 0x39; /* space */
    }
    for (int i = 0; i < 4; i++) {
        const char *at = code ? strchr(rows[i], (int)code) : 0;
        if (at)
            return firsts[i] + (uint32_t)(at - rows[i]);
    }
    return 0;
}
