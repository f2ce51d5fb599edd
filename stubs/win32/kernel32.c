/*
 * Stand-in for the parts of Windows' kernel32.dll that MemoryPatchChecker calls, built as
 * libkernel32.so and loaded through LD_PRELOAD (Mono maps kernel32.dll to its own symbols).
 * GetModuleHandle("x.dll") gives the loaded libx.so, GetProcAddress looks a symbol up in it, and
 * ReadProcessMemory copies from this process.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

void *GetModuleHandle(const char *name)
{
    char library[256];
    size_t length = strlen(name);
    if (length > 4 && strcmp(name + length - 4, ".dll") == 0)
        length -= 4;
    snprintf(library, sizeof library, "lib%.*s.so", (int) length, name);
    return dlopen(library, RTLD_LAZY);
}

void *GetProcAddress(void *module, const char *name)
{
    return module ? dlsym(module, name) : NULL;
}

int ReadProcessMemory(void *process, const void *address, void *buffer, int size, intptr_t *read)
{
    *read = 0;
    if (!address)
        return 0;
    memcpy(buffer, address, size);
    *read = size;
    return 1;
}

int CloseHandle(void *handle)
{
    return 1;
}
