using talnenia.Controller.SQLite;
using talnenia.EntitlementDefinitions;
using talnenia.EntitlementDefinitions.Entitlements;

namespace talnenia.Controller
{
    public enum LicenseModel
    {
        Unknown
    }

    public enum LicenseState
    {
        unknown
    }

    public static class EntitlementController
    {
        /// <summary>
        /// The current entitlement. The licence library hands the real one in; until then its
        /// response is an empty message, never null.
        /// </summary>
        public static EntitlementData Clerk = new EntitlementData { EntitlementResponse = new EntitlementResponseMessage() };

        /// <summary>
        /// The record stored under the feature's name in the entitlement table, "" when none.
        /// </summary>
        public static string GetFeature(EntitlementFeatureType feature)
        {
            return UserDBController.Instance.SelectValue(ControllerTables.TempEntitlementTable, feature.ToString());
        }
    }
}
