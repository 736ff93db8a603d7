/* Stand-in for the native GPUReservation and MemoryInfo plugins (Windows DLLs, the first tied to
   the Kinect device): the same exports, with the figures of the Windows memory status read from
   this system at every call. Built into libGPUReservation.so and libMemoryInfo.so by native.targets. */
#include <stdio.h>
#include <string.h>
#include <sys/resource.h>

/* The user-mode part of a 64-bit process's address space (47 bits), as Windows reports it. */
#define USER_ADDRESS_SPACE (1ULL << 47)

/* The Kinect GPU reservation switch; a 4-byte BOOL both ways. */
static int disableKinectGpuReservation = 0;

/* Bytes of a "Name:   N kB" line of a /proc file, 0 when it is missing. */
static unsigned long long readKb(const char *file, const char *name) {
	char line[256];
	unsigned long long kb = 0;
	size_t length = strlen(name);
	FILE *f = fopen(file, "r");
	if (f == NULL) return 0;
	while (fgets(line, sizeof line, f) != NULL) {
		if (strncmp(line, name, length) == 0 && line[length] == ':') {
			sscanf(line + length + 1, "%llu", &kb);
			break;
		}
	}
	fclose(f);
	return kb * 1024;
}

unsigned long long GetTotalPhys(void) { return readKb("/proc/meminfo", "MemTotal"); }
unsigned long long GetAvailPhys(void) { return readKb("/proc/meminfo", "MemAvailable"); }
unsigned long long GetTotalPageFile(void) { return GetTotalPhys() + readKb("/proc/meminfo", "SwapTotal"); }
unsigned long long GetAvailPageFile(void) { return GetAvailPhys() + readKb("/proc/meminfo", "SwapFree"); }

/* Per cent of physical memory in use. */
unsigned int GetMemoryLoad(void) {
	unsigned long long total = GetTotalPhys();
	return total == 0 ? 0 : (unsigned int)((total - GetAvailPhys()) * 100 / total);
}

/* The process's address space, or its limit where one is set, and what of it is not mapped. */
unsigned long long GetTotalVirtual(void) {
	struct rlimit limit;
	if (getrlimit(RLIMIT_AS, &limit) == 0 && limit.rlim_cur != RLIM_INFINITY && limit.rlim_cur < USER_ADDRESS_SPACE) return limit.rlim_cur;
	return USER_ADDRESS_SPACE;
}
unsigned long long GetAvailVirtual(void) { return GetTotalVirtual() - readKb("/proc/self/status", "VmSize"); }

void GPUReservation_SetDisableKinectGpuReservation(int disable) { disableKinectGpuReservation = disable; }
int GPUReservation_GetDisableKinectGpuReservation(void) { return disableKinectGpuReservation; }
int GPUReservation_GetMemoryLoad(void) { return (int)GetMemoryLoad(); }
long long GPUReservation_GetTotalPhys(void) { return (long long)GetTotalPhys(); }
long long GPUReservation_GetAvailPhys(void) { return (long long)GetAvailPhys(); }
long long GPUReservation_GetTotalPageFile(void) { return (long long)GetTotalPageFile(); }
long long GPUReservation_GetAvailPageFile(void) { return (long long)GetAvailPageFile(); }
long long GPUReservation_GetTotalVirtual(void) { return (long long)GetTotalVirtual(); }
long long GPUReservation_GetAvailVirtual(void) { return (long long)GetAvailVirtual(); }
