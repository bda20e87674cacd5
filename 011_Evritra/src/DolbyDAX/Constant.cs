/*
 * Shared constants: a class identifier string and a numeric error code.
 */
namespace DolbyDAX {
    public class Constant {
        public const string ClassId = "6A28A945-790C-4B68-B0F4-34EEB1626EE3";

        public const int DolbyDemoLockedExceptionCode = -2003199591;
    }
}
