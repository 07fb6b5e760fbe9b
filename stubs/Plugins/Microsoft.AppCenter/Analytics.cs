// Stand-in for Microsoft.AppCenter.Analytics (no-op: never enabled, nothing is sent).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static Task<bool> IsEnabledAsync() => Task.FromResult(false);

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}
