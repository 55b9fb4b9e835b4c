/*
 * Two sets of fixed lengths; each member's number equals its name suffix.
 */
namespace SNGenerator
{
    enum LicenseLength
    {
        SN16 = 16,
        SN20 = 20,
        SN24 = 24,
        SN28 = 28,
        SN32 = 32

    }

    enum LicenseNumLength
    {
        SN4 = 4,
        SN8 = 8,
        SN12 = 12
    }

}
