/*
 * Declares native functions linked from "__Internal", which C# code calls as static methods.
 */
using System.Runtime.InteropServices;

public class GCController {

    [DllImport("__Internal")]
    public static extern void showLeaderboard(bool showLeaderboard, string leaderboardId);

    [DllImport("__Internal")]
    public static extern void checkPhoto (string uid);
    [DllImport("__Internal")]
    public static extern void getPlayersCount();
}
