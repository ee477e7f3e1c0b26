/*
 * Assigns fixed numeric identifiers, 30 and 60, to two cleaner tools.
 */
namespace talnenia.Controller
{
    public enum ControllerToolEnum
    {
        InternetCleanerToolID = 30,
        RegCleanerToolID = 60
    }
}
