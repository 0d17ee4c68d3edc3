/*
 * Stand-in for the native CPUID.dll / CPUID_64.dll that CPUInformation imports: cpuid runs the
 * processor's CPUID instruction with the eax and ecx it is given and returns the four registers.
 * Where the processor has no CPUID instruction, it answers the leaves that GetCPUPhysicalCore
 * reads from the number of processors online.
 */
#include <stdint.h>
#include <unistd.h>
#if defined(__i386__) || defined(__x86_64__)
#include <cpuid.h>
#endif

typedef struct {
	uint32_t eax;
	uint32_t ebx;
	uint32_t ecx;
	uint32_t edx;
} CPUIDARGS;

void cpuid(CPUIDARGS *args)
{
#if defined(__i386__) || defined(__x86_64__)
	__cpuid_count(args->eax, args->ecx, args->eax, args->ebx, args->ecx, args->edx);
#else
	long processors = sysconf(_SC_NPROCESSORS_ONLN);
	uint32_t leaf = args->eax;
	args->eax = args->ebx = args->ecx = args->edx = 0;
	if (leaf == 0x80000000)
		args->eax = 0x80000008;
	else if (leaf == 0x80000008)
		args->ecx = (uint32_t)((processors > 0 ? processors : 1) - 1) & 0xff;
#endif
}
