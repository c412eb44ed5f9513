/*
 * Stand-in for the Windows CE coredll on Linux/Mono.
 *
 * It exports only the functions that the [DllImport("coredll")] declarations in the code name
 * (projects/BriraRa/BriraRa/Shared.cs, projects/BriraRa/BriraRa/util/MemoryInfo.cs), with the
 * argument types those declarations marshal: bool is a 32-bit BOOL, int and DWORD are 32 bits,
 * long is 64 bits, IntPtr is pointer sized. Windows error codes are left in errno, where Mono
 * picks them up for Marshal.GetLastWin32Error when the declaration has SetLastError = true.
 *
 * Build: coredll.targets (gcc -shared -fPIC coredll.c -lcrypto).
 */
#define _FILE_OFFSET_BITS 64
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/statvfs.h>
#include <unistd.h>
#include <openssl/evp.h>
#include <openssl/hmac.h>

#define ERROR_NOT_SUPPORTED        50
#define ERROR_INVALID_PARAMETER    87
#define ERROR_INSUFFICIENT_BUFFER  122

#define IOCTL_HAL_GET_DEVICEID     0x01010054

/* LRESULT SendMessage(HWND, UINT, WPARAM, LPARAM): there are no native toolbars to talk to. */
intptr_t SendMessage(void *hWnd, int32_t msg, int32_t wParam, int32_t lParam)
{
	return 0;
}

/* BOOL GetDiskFreeSpaceEx(LPCTSTR, PULARGE_INTEGER, PULARGE_INTEGER, PULARGE_INTEGER)
 * The callers pass device paths such as "\" or "\Storage Card": backslashes are read as slashes. */
int32_t GetDiskFreeSpaceEx(const char *directoryName, int64_t *freeBytesAvailable, int64_t *totalBytes, int64_t *totalFreeBytes)
{
	char path[4096];
	struct statvfs st;
	size_t i;

	snprintf(path, sizeof(path), "%s", directoryName);
	for (i = 0; path[i] != '\0'; i++)
		if (path[i] == '\\')
			path[i] = '/';
	if (statvfs(path, &st) != 0)
		return 0;
	*freeBytesAvailable = (int64_t)st.f_bavail * st.f_frsize;
	*totalBytes = (int64_t)st.f_blocks * st.f_frsize;
	*totalFreeBytes = (int64_t)st.f_bfree * st.f_frsize;
	return 1;
}

/* MEMORYSTATUS as the C# side declares it: eight 32-bit fields, 32 bytes on any platform. */
typedef struct {
	uint32_t dwLength;
	uint32_t dwMemoryLoad;
	uint32_t dwTotalPhys;
	uint32_t dwAvailPhys;
	uint32_t dwTotalPageFile;
	uint32_t dwAvailPageFile;
	uint32_t dwTotalVirtual;
	uint32_t dwAvailVirtual;
} MEMORYSTATUS;

_Static_assert(sizeof(MEMORYSTATUS) == 32, "MEMORYSTATUS must be 32 bytes");

/* Like Windows, a figure that does not fit in 32 bits is reported as 0xFFFFFFFF. */
static uint32_t dword(uint64_t v)
{
	return v > UINT32_MAX ? UINT32_MAX : (uint32_t)v;
}

/* void GlobalMemoryStatus(LPMEMORYSTATUS): physical memory and swap from /proc/meminfo, the
 * process's address space and its used part from /proc/self/statm. */
void GlobalMemoryStatus(MEMORYSTATUS *lpBuffer)
{
	char line[256];
	unsigned long long kb, memTotal = 0, memAvail = 0, swapTotal = 0, swapFree = 0, vmPages = 0;
	uint64_t totalVirtual = sizeof(void *) == 4 ? UINT64_C(1) << 32 : UINT64_MAX;
	uint64_t usedVirtual;
	FILE *f;

	memset(lpBuffer, 0, sizeof(*lpBuffer));
	lpBuffer->dwLength = sizeof(*lpBuffer);

	f = fopen("/proc/meminfo", "r");
	if (f != NULL) {
		while (fgets(line, sizeof(line), f) != NULL) {
			if (sscanf(line, "MemTotal: %llu kB", &kb) == 1) memTotal = kb * 1024;
			else if (sscanf(line, "MemAvailable: %llu kB", &kb) == 1) memAvail = kb * 1024;
			else if (sscanf(line, "SwapTotal: %llu kB", &kb) == 1) swapTotal = kb * 1024;
			else if (sscanf(line, "SwapFree: %llu kB", &kb) == 1) swapFree = kb * 1024;
		}
		fclose(f);
	}
	f = fopen("/proc/self/statm", "r");
	if (f != NULL) {
		if (fscanf(f, "%llu", &vmPages) != 1)
			vmPages = 0;
		fclose(f);
	}
	usedVirtual = (uint64_t)vmPages * (uint64_t)sysconf(_SC_PAGESIZE);

	if (memTotal > 0)
		lpBuffer->dwMemoryLoad = (uint32_t)((memTotal - memAvail) * 100 / memTotal);
	lpBuffer->dwTotalPhys = dword(memTotal);
	lpBuffer->dwAvailPhys = dword(memAvail);
	lpBuffer->dwTotalPageFile = dword(memTotal + swapTotal);
	lpBuffer->dwAvailPageFile = dword(memAvail + swapFree);
	lpBuffer->dwTotalVirtual = dword(totalVirtual);
	lpBuffer->dwAvailVirtual = dword(totalVirtual - usedVirtual);
}

/* BOOL SetLocalTime(const SYSTEMTIME *): this stand-in never changes the machine's clock, so it
 * reports failure. The only caller (Shared.DateTimeEx.SetLocalTime, after the date dialog in
 * frmMain) then tells the user "Impostazione data di sistema fallita." and goes on: that is the
 * truth, whereas answering TRUE would let the user believe the date had been set. */
int32_t SetLocalTime(const uint8_t *lpSystemTime)
{
	errno = ERROR_NOT_SUPPORTED;
	return 0;
}

/* DEVICE_ID header, followed in the buffer by the preset ID and the platform ID. */
typedef struct {
	uint32_t dwSize;
	uint32_t dwPresetIDOffset;
	uint32_t dwPresetIDBytes;
	uint32_t dwPlatformIDOffset;
	uint32_t dwPlatformIDBytes;
} DEVICE_ID;

/* BOOL KernelIoControl(DWORD, LPVOID, DWORD, LPVOID, DWORD, LPDWORD), IOCTL_HAL_GET_DEVICEID only.
 * The 32 bytes of ID are HMAC-SHA256 of this stand-in's name keyed with /etc/machine-id, so the
 * ID is stable per machine without showing the machine id itself (see machine-id(5)): the first
 * 16 bytes are the preset ID, the last 16 the platform ID. */
int32_t KernelIoControl(uint32_t dwIoControlCode, void *lpInBuf, uint32_t nInBufSize, uint8_t *lpOutBuf, uint32_t nOutBufSize, uint32_t *lpBytesReturned)
{
	static const char appId[] = "coredll IOCTL_HAL_GET_DEVICEID";
	char machineId[64];
	unsigned char id[32];
	unsigned int idLen = sizeof(id);
	DEVICE_ID hdr;
	FILE *f;

	if (dwIoControlCode != IOCTL_HAL_GET_DEVICEID) {
		errno = ERROR_NOT_SUPPORTED;
		return 0;
	}
	if (lpOutBuf == NULL || nOutBufSize < sizeof(uint32_t)) {
		errno = ERROR_INVALID_PARAMETER;
		return 0;
	}
	hdr.dwSize = sizeof(hdr) + sizeof(id);
	if (nOutBufSize < hdr.dwSize) {
		/* the caller retries with the size left in dwSize */
		memcpy(lpOutBuf, &hdr.dwSize, sizeof(hdr.dwSize));
		errno = ERROR_INSUFFICIENT_BUFFER;
		return 0;
	}

	f = fopen("/etc/machine-id", "r");
	if (f == NULL) {
		errno = ERROR_NOT_SUPPORTED;
		return 0;
	}
	machineId[0] = '\0';
	if (fgets(machineId, sizeof(machineId), f) == NULL)
		machineId[0] = '\0';
	fclose(f);
	machineId[strcspn(machineId, "\r\n")] = '\0';
	if (machineId[0] == '\0'
		|| HMAC(EVP_sha256(), machineId, (int)strlen(machineId), (const unsigned char *)appId, sizeof(appId) - 1, id, &idLen) == NULL) {
		errno = ERROR_NOT_SUPPORTED;
		return 0;
	}

	hdr.dwPresetIDOffset = sizeof(hdr);
	hdr.dwPresetIDBytes = 16;
	hdr.dwPlatformIDOffset = sizeof(hdr) + 16;
	hdr.dwPlatformIDBytes = 16;
	memcpy(lpOutBuf, &hdr, sizeof(hdr));
	memcpy(lpOutBuf + sizeof(hdr), id, sizeof(id));
	if (lpBytesReturned != NULL)
		*lpBytesReturned = hdr.dwSize;
	return 1;
}
