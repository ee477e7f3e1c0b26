/*
 * Entitlement types this library uses: feature names key the entitlement table, and the response
 * message carries the ProductId.
 */
namespace talnenia.EntitlementDefinitions
{
    public enum EntitlementFeatureType
    {
        NONE
    }
}

namespace talnenia.EntitlementDefinitions.Entitlements
{
    public class EntitlementResponseMessage
    {
        public int ProductId { get; set; }
    }
}

namespace talnenia.EntitlementDefinitions.TUDs
{
    public class TUDItem
    {
    }
}
