// Stand-in for the StartApp ad service: no network, each call prints one line of what it was asked.
namespace StartApp
{
    public static class StartAppWrapper
    {
        public static void addBanner() { System.Console.WriteLine("ad: add banner"); }
        public static void removeBanner() { System.Console.WriteLine("ad: remove banner"); }
        public static void loadAd() { System.Console.WriteLine("ad: load"); }
        public static void showAd() { System.Console.WriteLine("ad: show"); }
    }
}
