/*
 * Stand-in for the phone's System.Net.HttpUtility, for the build that runs off the phone: it hands
 * on to .NET's System.Net.WebUtility.
 */
namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url)
        {
            return WebUtility.UrlEncode(url);
        }
    }
}
