// Stand-in for the App Store's entitlement service, which cannot be had here: it answers that the
// user is not entitled, whoever asks.
namespace WelvaTra.Shared
{
    internal static class Entitlement
    {
        internal static bool IsEntitlementValid(string appId, string userId, out string errorMessage, int timeoutMs)
        {
            errorMessage = "The App Store's entitlement service is not reachable from this stand-in.";
            return false;
        }
    }
}
