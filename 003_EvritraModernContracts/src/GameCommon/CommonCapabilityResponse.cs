/*
 * Declares an empty internal class, visible only inside this assembly.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GameCommon
{
internal class CommonCapabilityResponse
{
}

}
#pragma warning restore 1591
