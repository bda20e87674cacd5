/*
 * Bit flags for the request filter, combined with bitwise OR. For example, Snapshot | Vpn gives
 * 0x9. All is 0xff, which covers every named bit plus 0x80, a bit that no constant names.
 */
namespace SecurityCenterContract
{
    public class SecurityInformationFilter
    {
        public const ushort All = 0xff;
        public const ushort Snapshot = 0x1;
        public const ushort AntiVirusAndFirewall = 0x2;
        public const ushort Ioc = 0x4;
        public const ushort Vpn = 0x8;
        public const ushort PasswordManager = 0x10;
        public const ushort WindowsActivation = 0x20;
        public const ushort BitLocker = 0x40;

    }
}
