/* Stand-in for the Windows Biometric Framework (Winbio.dll), a device layer. The machine's biometric units and
   the current user's enrolments are given by two bit masks of WINBIO_TYPE_* values (0x2 facial features,
   0x8 fingerprint): WINBIO_UNITS, one unit per factor present, and WINBIO_ENROLLED, the factors enrolled. */
#include <stdint.h>
#include <stdlib.h>

static uint32_t mask(const char *name)
{
    const char *value = getenv(name);
    return value ? (uint32_t)strtoul(value, NULL, 0) : 0;
}

uint32_t WinBioEnumBiometricUnits(uint32_t factor, void **unitSchemaArray, int *unitCount)
{
    *unitCount = (mask("WINBIO_UNITS") & factor) ? 1 : 0;
    *unitSchemaArray = *unitCount ? calloc(*unitCount, 64) : NULL;
    return 0;
}

uint32_t WinBioGetEnrolledFactors(void *identity, uint32_t *enrolledFactors)
{
    *enrolledFactors = mask("WINBIO_UNITS") & mask("WINBIO_ENROLLED");
    return 0;
}

uint32_t WinBioFree(void *address)
{
    free(address);
    return 0;
}
