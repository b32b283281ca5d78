/*
 * Stand-in for the kernel32 calls of SANServerInterface, for Mono on Linux
 * (SANServerInterface.dll.config sends them here).
 * - OpenFileMapping and MapViewOfFile open and map the POSIX shared memory object of that name,
 *   read only; UnmapViewOfFile and CloseHandle undo them.
 * - SetComputerNameA checks Windows's rule for a computer name and keeps an accepted name as the
 *   pending name, in the file PendingComputerName.txt of the working folder; this machine's host
 *   name is never changed.
 */
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <unistd.h>

#define MAX_VIEWS 64

static struct { void *address; size_t length; } views[MAX_VIEWS];

intptr_t OpenFileMapping(int access, int inherit, const char *name)
{
	char path[256];
	snprintf(path, sizeof path, "/%s", name);
	int fd = shm_open(path, O_RDONLY, 0);
	return fd < 0 ? 0 : fd;
}

void *MapViewOfFile(intptr_t handle, int access, int offsetHigh, int offsetLow, int bytes)
{
	struct stat st;
	off_t offset = ((off_t)(unsigned)offsetHigh << 32) | (unsigned)offsetLow;
	size_t length = bytes;
	if (length == 0) {
		if (fstat((int)handle, &st) != 0 || st.st_size <= offset)
			return 0;
		length = st.st_size - offset;
	}
	for (int i = 0; i < MAX_VIEWS; i++) {
		if (views[i].address == 0) {
			void *address = mmap(0, length, PROT_READ, MAP_SHARED, (int)handle, offset);
			if (address == MAP_FAILED)
				return 0;
			views[i].address = address;
			views[i].length = length;
			return address;
		}
	}
	return 0;
}

int UnmapViewOfFile(void *address)
{
	for (int i = 0; i < MAX_VIEWS; i++) {
		if (address != 0 && views[i].address == address) {
			views[i].address = 0;
			return munmap(address, views[i].length) == 0;
		}
	}
	return 0;
}

int CloseHandle(intptr_t handle)
{
	return close((int)handle) == 0;
}

int SetComputerNameA(const char *name)
{
	size_t length = name ? strlen(name) : 0;
	if (length < 1 || length > 15 || strspn(name,
			"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!@#$%^&')(.-_{}~") != length)
		return 0;

	FILE *pending = fopen("PendingComputerName.txt", "w");
	if (pending == 0)
		return 0;
	fprintf(pending, "%s\n", name);
	return fclose(pending) == 0;
}
