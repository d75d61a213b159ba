/* Stands in for the two Apple frameworks the Mac layer reads the machine's serial number through
 * (IOKit's platform expert and CoreFoundation's strings, see 007's Code/MacIdHelper.cs), which
 * these machines cannot have: only the functions it calls. The platform expert gives a made-up
 * serial number; a CoreFoundation string is a C string. Built by Stubs.csproj, loaded by
 * MacSystem.cs. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

static const char SERIAL_NUMBER[] = "C02STANDIN01";

intptr_t IOServiceMatching(const char *name) { return (intptr_t)strdup(name); }

/* Takes over the matching dictionary, as IOKit does. */
intptr_t IOServiceGetMatchingService(intptr_t port, intptr_t matching)
{
	int isPlatformExpert = matching != 0 && strcmp((const char *)matching, "IOPlatformExpertDevice") == 0;
	free((void *)matching);
	return isPlatformExpert;
}

intptr_t IORegistryEntryCreateCFProperty(intptr_t entry, intptr_t key, intptr_t allocator, uint32_t options)
{
	return entry != 0 && strcmp((const char *)key, "IOPlatformSerialNumber") == 0 ? (intptr_t)strdup(SERIAL_NUMBER) : 0;
}

int IOObjectRelease(intptr_t object) { return 0; }

intptr_t CFStringCreateWithCString(intptr_t allocator, const char *text, uint32_t encoding) { return (intptr_t)strdup(text); }

int CFStringGetCString(intptr_t string, char *buffer, intptr_t bufferSize, uint32_t encoding)
{
	if ((intptr_t)strlen((const char *)string) >= bufferSize)
		return 0;
	strcpy(buffer, (const char *)string);
	return 1;
}

void CFRelease(intptr_t object) { free((void *)object); }
