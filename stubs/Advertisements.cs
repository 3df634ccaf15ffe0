// Stand-in of Unity Ads: no ad network can be reached here, so no ad is ready unless a test's own
// call sets ready; Show only counts the ads shown.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool ready;
        public static int shown;

        public static void Initialize(string gameId) { }
        public static bool IsReady() => ready;
        public static void Show() => shown++;
    }
}
