// Stand-in for Steamworks.NET's SteamFriends: the overlay is not opened, its address is printed.
namespace Steamworks {
    public static class SteamFriends {
        public static void ActivateGameOverlayToWebPage(string pchURL) {
            System.Console.WriteLine("[overlay] " + pchURL);
        }
    }
}
