/* Stand-in for the vendor's USBRestLib.dll: the printer's interface path lists and bulk read, and
 * the Windows print spooler's queues and jobs for a driver, kept in the state files described in
 * printer_state.h. Built into libUSBRestLib.so, which Mono loads for USBRestLib.dll. */
#include "printer_state.h"

#define MAX_JOBS 256

typedef struct
{
    int id;
    int status;
    char text[256];
} Job;

/* Appends the lines of a state file, each without its line end, to out. */
static void join_lines(const char *name, char *out, size_t size)
{
    char buf[8192];
    out[0] = 0;
    read_state(name, buf, sizeof buf);
    for (char *line = strtok(buf, "\r\n"); line; line = strtok(NULL, "\r\n"))
        strncat(out, line, size - 1 - strlen(out));
}

int ListUSBPrintInterfacePath(char *data)
{
    join_lines("usbprint", data, 4000);
    return 0;
}

int ListUSBDeviceInterfacePath(char *data)
{
    join_lines("usbdevice", data, 4000);
    return 0;
}

int BulkGetString(const char *interfacePath, char *data)
{
    data[0] = 0;
    if (!is_plugged(interfacePath))
        return 1;
    read_state("reply", data, 1024);
    return 0;
}

/* The queue names of the driver, joined with ';', in memory the marshaler frees. */
char *GetATTUSBPrinterNames(const char *driverName)
{
    char buf[8192];
    char *names = calloc(sizeof buf, 1);
    read_state("queues", buf, sizeof buf);
    for (char *line = strtok(buf, "\r\n"); line; line = strtok(NULL, "\r\n"))
    {
        char *tab = strchr(line, '\t');
        if (tab && (size_t)(tab - line) == strlen(driverName) && strncmp(line, driverName, strlen(driverName)) == 0)
        {
            if (*names)
                strcat(names, ";");
            strcat(names, tab + 1);
        }
    }
    return names;
}

/* The jobs of the driver's queues; none when the driver has no queue. */
static int load_jobs(const char *driverName, Job *jobs)
{
    char buf[65536];
    char *names = GetATTUSBPrinterNames(driverName);
    int count = 0, offset;
    if (*names && read_state("jobs", buf, sizeof buf) > 0)
        for (char *line = strtok(buf, "\r\n"); line && count < MAX_JOBS; line = strtok(NULL, "\r\n"))
            if (sscanf(line, "%d %d %n", &jobs[count].id, &jobs[count].status, &offset) == 2)
                snprintf(jobs[count++].text, sizeof jobs[0].text, "%s", line + offset);
    free(names);
    return count;
}

static void save_jobs(const Job *jobs, int count)
{
    char buf[65536] = "";
    for (int i = 0; i < count; i++)
        snprintf(buf + strlen(buf), sizeof buf - strlen(buf), "%d %d %s\n", jobs[i].id, jobs[i].status, jobs[i].text);
    write_state("jobs", buf);
}

static int find_job(const Job *jobs, int count, int jobID)
{
    for (int i = 0; i < count; i++)
        if (jobs[i].id == jobID)
            return i;
    return -1;
}

int ATTUSBGetCurrentJobID(const char *driverName)
{
    Job jobs[MAX_JOBS];
    return load_jobs(driverName, jobs) > 0 ? jobs[0].id : 0;
}

int ATTUSBGetJobStatus(const char *driverName, int jobID)
{
    Job jobs[MAX_JOBS];
    int i = find_job(jobs, load_jobs(driverName, jobs), jobID);
    return i < 0 ? 0 : jobs[i].status;
}

int ATTUSBSetJobStatus(const char *driverName, int jobID, const char *status)
{
    Job jobs[MAX_JOBS];
    int count = load_jobs(driverName, jobs);
    int i = find_job(jobs, count, jobID);
    if (i < 0)
        return 1;
    snprintf(jobs[i].text, sizeof jobs[i].text, "%s", status);
    save_jobs(jobs, count);
    return 0;
}

int ATTUSBDeleteJob(const char *driverName, int jobID)
{
    Job jobs[MAX_JOBS];
    int count = load_jobs(driverName, jobs);
    int i = find_job(jobs, count, jobID);
    if (i < 0)
        return 1;
    memmove(&jobs[i], &jobs[i + 1], (size_t)(count - i - 1) * sizeof(Job));
    save_jobs(jobs, count - 1);
    return 0;
}

int ATTUSBDeleteCurrentJob(const char *driverName)
{
    return ATTUSBDeleteJob(driverName, ATTUSBGetCurrentJobID(driverName));
}
