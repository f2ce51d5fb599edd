/*
 * Stand-in for the parts of Windows' user32.dll that the viewer calls, built as libuser32.so for
 * Mono. SetWindowDisplayAffinity remembers each window's affinity; where the environment has
 * WDA_UNSUPPORTED it fails and remembers nothing, as Windows does without desktop composition.
 * GetSystemMetrics answers SM_REMOTESESSION with 1 inside an SSH session.
 */
#include <stdint.h>
#include <stdlib.h>

#define SM_REMOTESESSION 0x1000
#define MAX_WINDOWS 256

static struct { intptr_t window; uint32_t affinity; } windows[MAX_WINDOWS];
static int window_count;

int SetWindowDisplayAffinity(intptr_t window, uint32_t affinity)
{
    if (getenv("WDA_UNSUPPORTED"))
        return 0;
    for (int i = 0; i < window_count; i++)
        if (windows[i].window == window) {
            windows[i].affinity = affinity;
            return 1;
        }
    if (window_count == MAX_WINDOWS)
        return 0;
    windows[window_count].window = window;
    windows[window_count++].affinity = affinity;
    return 1;
}

int GetWindowDisplayAffinity(intptr_t window, uint32_t *affinity)
{
    *affinity = 0;
    for (int i = 0; i < window_count; i++)
        if (windows[i].window == window)
            *affinity = windows[i].affinity;
    return 1;
}

int GetSystemMetrics(int index)
{
    return index == SM_REMOTESESSION && getenv("SSH_CONNECTION") ? 1 : 0;
}
