namespace talnenia.Resources
{
    public static class ResourceUtil
    {
        /// <summary>
        /// Unit texts in the order of Utils.ByteSizes, largest first.
        /// </summary>
        public static string[] ByteStringFormats = { "PB", "TB", "GB", "MB", "KB", "bytes", "byte" };
    }
}
