/* Stand-in for the one kernel32.dll function the SELLEZO ClientService imports (ClientInformationBuilder:
 * [DllImport("kernel32")] GetTickCount64, milliseconds since the machine started). Mono looks for
 * "libkernel32.so" next to the program; this one answers from the Linux boot clock. Built by
 * kernel32.targets with the C compiler (cc). */
#include <stdint.h>
#include <time.h>

uint64_t GetTickCount64(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_BOOTTIME, &ts);
    return (uint64_t)ts.tv_sec * 1000u + (uint64_t)(ts.tv_nsec / 1000000);
}
