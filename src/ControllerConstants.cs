namespace talnenia.Controller
{
    /// <summary>
    /// Cross-process event names, the installer's arguments and the settings keys of the user
    /// settings table. The keys are persisted, so renaming one loses the user's existing setting.
    /// </summary>
    public static class ControllerConstants
    {
        public static string SSTrayRTPEvent = "SSTrayRTPEvent";
        public static string CrossProcessEventName = "CrossProcessEvent";

        public static string PostUrlRequest = "PostUrlRequest";

        public static string SerialNumber = "SerialNumber";
        public static string RegistrationToken = "RegistrationToken";
        public static string MACAddress = "MACAddress";
        public static string EmailAddress = "EmailAddress";
        public static string BrandId = "BrandId";
        public static string ProductVersion = "ProductVersion";
        public static string ProductId = "ProductId";
        public static string Language = "Language";
        public static string ECommId = "ECommId";
        public static string ProductExpiry = "ProductExpiry";
        public static string ToasterNextStartDateTimeString = "ToasterNextStartDateTimeString";
    }
}
