/* Stand-in for the Weltetro Photo Printer and the Windows print spooler: the state that the
 * stand-in vendor DLLs (ATTNativeLib.c, USBRestLib.c) share, kept as plain text files in the
 * folder named by ATT_PRINTER_DIR (the current folder when unset):
 *   usbprint, usbdevice  print / device interface paths of the plugged-in printers, one a line
 *   reply                the printer's last reply (a header line, a newline, then XML)
 *   state                "<state word> <until, Unix seconds>": busy until then, idle after
 *   error                the printer's firmware error code; missing or 0 means none
 *   queues               "<driver name><TAB><queue name>" a line: the spooler's printer queues
 *   jobs                 "<id> <status bits> <status text>" a line, the current job first */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

static void state_path(char *out, size_t size, const char *name)
{
    const char *dir = getenv("ATT_PRINTER_DIR");
    snprintf(out, size, "%s/%s", dir && *dir ? dir : ".", name);
}

/* Reads a whole state file into buf; returns its length, or -1 when it is missing. */
static long read_state(const char *name, char *buf, size_t size)
{
    char path[4096];
    state_path(path, sizeof path, name);
    FILE *f = fopen(path, "rb");
    if (!f)
    {
        buf[0] = 0;
        return -1;
    }
    size_t n = fread(buf, 1, size - 1, f);
    buf[n] = 0;
    fclose(f);
    return (long)n;
}

static int write_file(const char *path, const char *data)
{
    FILE *f = fopen(path, "wb");
    if (!f)
        return 1;
    fputs(data, f);
    fclose(f);
    return 0;
}

static int write_state(const char *name, const char *data)
{
    char path[4096];
    state_path(path, sizeof path, name);
    return write_file(path, data);
}

/* A printer is plugged in when usbprint or usbdevice lists its interface path. */
static int is_plugged(const char *interfacePath)
{
    static const char *lists[] = { "usbprint", "usbdevice" };
    char buf[8192];
    for (int i = 0; i < 2; i++)
    {
        read_state(lists[i], buf, sizeof buf);
        for (char *line = strtok(buf, "\r\n"); line; line = strtok(NULL, "\r\n"))
            if (interfacePath && strcmp(line, interfacePath) == 0)
                return 1;
    }
    return 0;
}
