/* Stand-in for Windows' IP helper API (IpHlpApi.dll): GetIpNetTable, the only function the
 * plug-in calls (IPHLPAPI.ReadIpNetTable). It fills the same MIB_IPNETTABLE, a row count and then
 * MIB_IPNETROW rows laid out as the plug-in's struct, from this network namespace's ARP table
 * (/proc/net/arp). Mono reaches it through the <dllmap> in RuntimeDeployTool.dll.config. */
#include <arpa/inet.h>
#include <net/if.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_OPEN_FAILED 110
#define MAX_ROWS 4096

typedef struct {
    uint32_t dwIndex;
    uint32_t dwPhysAddrLen;
    uint8_t bPhysAddr[8];
    uint32_t dwAddr;
    uint32_t dwType; /* 2 invalid (incomplete), 3 dynamic, 4 static */
} MIB_IPNETROW;

/* The rows are listed in the kernel's order; bOrder (sort by address) is not used by the plug-in. */
uint32_t GetIpNetTable(void *table, uint32_t *size, int32_t bOrder)
{
    static MIB_IPNETROW rows[MAX_ROWS];
    uint32_t count = 0, needed;
    char line[256], ip[64], mac[64], dev[IF_NAMESIZE + 1];
    unsigned int hwType, flags;
    FILE *arp = fopen("/proc/net/arp", "r");

    if (arp == NULL)
        return ERROR_OPEN_FAILED;
    fgets(line, sizeof line, arp); /* header */
    while (count < MAX_ROWS && fgets(line, sizeof line, arp) != NULL)
    {
        MIB_IPNETROW *row = &rows[count];
        unsigned int b[6];
        if (sscanf(line, "%63s 0x%x 0x%x %63s %*s %16s", ip, &hwType, &flags, mac, dev) != 5
            || sscanf(mac, "%x:%x:%x:%x:%x:%x", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5]) != 6
            || inet_pton(AF_INET, ip, &row->dwAddr) != 1)
            continue;
        memset(row->bPhysAddr, 0, sizeof row->bPhysAddr);
        for (int i = 0; i < 6; i++)
            row->bPhysAddr[i] = (uint8_t)b[i];
        row->dwPhysAddrLen = 6;
        row->dwIndex = if_nametoindex(dev);
        row->dwType = (flags & 0x4) ? 4 : (flags & 0x2) ? 3 : 2; /* ATF_PERM, ATF_COM */
        count++;
    }
    fclose(arp);

    needed = sizeof(uint32_t) + count * sizeof(MIB_IPNETROW);
    if (table == NULL || *size < needed)
    {
        *size = needed;
        return ERROR_INSUFFICIENT_BUFFER;
    }
    memcpy(table, &count, sizeof count);
    memcpy((char *)table + sizeof count, rows, count * sizeof(MIB_IPNETROW));
    *size = needed;
    return 0;
}
