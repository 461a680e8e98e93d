/* Stand-in for the vendor's ATTNativeLib.dll and the printer behind it: the bulk sends that ATT
 * uses, answered from the state files described in printer_state.h. Built into
 * libATTNativeLib.so, which Mono loads for ATTNativeLib.dll. */
#include "printer_state.h"
#include <strings.h>

#define BUSY_SECONDS 5

/* The printer's state word: busy words hold until their time is past, then idle. */
static void current_state(char *word, size_t size)
{
    char buf[256];
    long until = 0;
    char read[64] = "idle";
    if (read_state("state", buf, sizeof buf) > 0)
        sscanf(buf, "%63s %ld", read, &until);
    if (until > 0 && time(NULL) >= until)
        strcpy(read, "idle");
    snprintf(word, size, "%s", read);
}

static void set_state(const char *word, int seconds)
{
    char buf[128];
    snprintf(buf, sizeof buf, "%s %ld\n", word, seconds ? (long)time(NULL) + seconds : 0L);
    write_state("state", buf);
}

/* Copies text into out with the XML special characters escaped. */
static void xml_escape(const char *text, size_t length, char *out, size_t size)
{
    size_t n = 0;
    for (size_t i = 0; i < length && text[i] && n + 7 < size; i++)
    {
        const char *e = text[i] == '&' ? "&amp;" : text[i] == '<' ? "&lt;" : text[i] == '>' ? "&gt;" : NULL;
        if (e)
            n += (size_t)sprintf(out + n, "%s", e);
        else
            out[n++] = text[i];
    }
    out[n] = 0;
}

/* Windows file names use '\\' between folders. */
static void windows_path(char *fileName)
{
    for (char *c = fileName; *c; c++)
        if (*c == '\\')
            *c = '/';
}

static void reply(const char *header, const char *xml)
{
    char buf[8192];
    snprintf(buf, sizeof buf, "%s\n%s", header, xml);
    write_state("reply", buf);
}

int BulkSendStringA(const char *interfacePath, const char *data, int dataSize, int timeout)
{
    char command[1024], state[64], errorCode[64], xml[4096], path[2048];
    (void)timeout;
    if (!is_plugged(interfacePath))
        return 1;
    xml_escape(data, (size_t)dataSize, command, sizeof command);
    current_state(state, sizeof state);
    if (read_state("error", errorCode, sizeof errorCode) <= 0)
        strcpy(errorCode, "0");
    errorCode[strcspn(errorCode, "\r\n")] = 0;

    if (strcmp(command, "query status") == 0)
    {
        snprintf(xml, sizeof xml, "<status><state>%s</state><error>%s</error></status>", state, errorCode);
        reply("OK", xml);
    }
    else if (strncasecmp(command, "canceljob", 9) == 0)
    {
        int busy = strcmp(state, "idle") != 0 && strcmp(state, "sleep") != 0;
        if (busy)
            set_state("idle", 0);
        snprintf(xml, sizeof xml, "<cancel><result>%s</result><state>idle</state></cancel>", busy ? "cancelled" : "no job");
        reply("OK", xml);
    }
    else if (strcmp(command, "get info") == 0)
    {
        xml_escape(interfacePath, strlen(interfacePath), path, sizeof path);
        snprintf(xml, sizeof xml, "<info><interface>%s</interface><state>%s</state><error>%s</error></info>", path, state, errorCode);
        reply("OK", xml);
    }
    else
    {
        snprintf(xml, sizeof xml, "<reply><command>%s</command><result>unknown command</result></reply>", command);
        reply("ERROR", xml);
    }
    return 0;
}

/* "print" or "ota" with a file name: the file is read and the printer is busy for a while. */
int BulkSendString2A(const char *interfacePath, const char *data1, int sizeData1, const char *data2, int sizeData2, int timeout)
{
    char fileName[2048], escaped[4096], xml[8192];
    (void)timeout;
    if (!is_plugged(interfacePath))
        return 1;
    snprintf(fileName, sizeof fileName, "%.*s", sizeData2, data2);
    windows_path(fileName);
    FILE *f = fopen(fileName, "rb");
    if (!f)
        return 2;
    long bytes = 0;
    while (fgetc(f) != EOF)
        bytes++;
    fclose(f);

    int ota = sizeData1 == 3 && strncasecmp(data1, "ota", 3) == 0;
    set_state(ota ? "updating" : "processing", BUSY_SECONDS);
    xml_escape(data2, (size_t)sizeData2, escaped, sizeof escaped);
    snprintf(xml, sizeof xml, "<%s><file>%s</file><bytes>%ld</bytes></%s>", ota ? "ota" : "print", escaped, bytes, ota ? "ota" : "print");
    reply("OK", xml);
    return 0;
}

/* Writes the printer's last reply into tempFilePath (a Windows path: '\' separates folders). */
int BulkGetStringWithFile(const char *interfacePath, const char *tempFilePath)
{
    char buf[8192], fileName[2048];
    if (!is_plugged(interfacePath))
        return 1;
    read_state("reply", buf, sizeof buf);
    snprintf(fileName, sizeof fileName, "%s", tempFilePath);
    windows_path(fileName);
    return write_file(fileName, buf) ? 2 : 0;
}
