/*
 * Declares a web request server class that has no members.
 */
using Newtonsoft.Json;
using talnenia.Common;

namespace talnenia.Controller
{
    public class WebRequestServer
    {
    }
}
