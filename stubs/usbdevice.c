/* Stand-in for kernel32.dll as ObvaRo.USB calls it (routed here by ObvaRo.USB.dll.config): there
 * is no USB driver on this machine. A device is a text file named after the device in the folder
 * that OBVARO_USB_DEVICES names, one string descriptor a line, from index 1. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define IOCTL_GET_STRING_DESCRIPTOR 0x00222004u
#define INVALID_HANDLE_VALUE ((void *)-1)

void *CreateFileA(const char *name, unsigned access, unsigned share, void *security,
                  unsigned creation, unsigned flags, void *templ)
{
    const char *dir = getenv("OBVARO_USB_DEVICES");
    const char *device = strrchr(name, '\\');
    char path[4096];
    FILE *f;
    snprintf(path, sizeof path, "%s/%s", dir ? dir : ".", device ? device + 1 : name);
    f = fopen(path, "r");
    return f ? (void *)f : INVALID_HANDLE_VALUE;
}

int DeviceIoControl(void *handle, unsigned code, void *in, unsigned inSize, void *out,
                    unsigned outSize, unsigned *returned, void *overlapped)
{
    FILE *f = handle;
    unsigned char *desc = out;
    char line[128];
    int index;
    size_t i, len;
    if (code != IOCTL_GET_STRING_DESCRIPTOR || inSize < 1 || outSize < 2)
        return 0;
    index = *(unsigned char *)in;
    rewind(f);
    do {
        if (index < 1 || !fgets(line, sizeof line, f))
            return 0;
    } while (--index > 0);
    len = strcspn(line, "\r\n");
    if (2 + 2 * len > outSize)
        len = (outSize - 2) / 2;
    desc[0] = (unsigned char)(2 + 2 * len);
    desc[1] = 3;
    for (i = 0; i < len; i++) {
        desc[2 + 2 * i] = (unsigned char)line[i];
        desc[3 + 2 * i] = 0;
    }
    *returned = desc[0];
    return 1;
}

int CloseHandle(void *handle)
{
    return fclose(handle) == 0;
}
