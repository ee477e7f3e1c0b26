/*
 * Lists license states in numeric order, from Unlicensed (0) to Paid (2).
 */
using talnenia.Common;

namespace talnenia.Controller
{
    public enum EntitlementState
    {
        Unlicensed = 0,
        Free = 1,
        Paid = 2
    }
}
