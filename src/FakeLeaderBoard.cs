/*
 * Serves a fixed 15-player leaderboard from memory in place of a real service, answering each
 * request at once through the same manager callbacks a real provider uses. The constructor builds
 * the list and marks the entry at zero-based index 3, shown as position 4, as the local player.
 */
using System.Collections.Generic;
using UnityEngine;

public class FakeLeaderBoard : ILeaderBoardProvider
{
    private LeaderBoardManager lbManager;
    public List<LeaderBoardItemTO> players = new List<LeaderBoardItemTO>();

	public FakeLeaderBoard(LeaderBoardManager lbManager)
	{
        this.lbManager = lbManager;
        for (int i=0; i<getPlayersCount(); i++)
        {
            int realPos = i + 1; 
            LeaderBoardItemTO player = new LeaderBoardItemTO(realPos, "Player " + realPos, "1", getMyPosition() == i, null, string.Empty);
            players.Add(player);
        }
	}
	public uint getPlayersCount()
    {
        return 15;
    }
    public uint getMyPosition()
    {
        return 3;
    }
    public List<LeaderBoardItemTO> getPlayers(uint start, uint count)
    {
        // Clips the range to the end of the list: start 12 with count 5 gives 17, which is not
        // below 15, so count becomes 3 and items 12 to 14 are sent. Results go only to
        // onDataReady, and the method returns null.
        count = start + count < players.Count ? count : (uint)players.Count - start;
        lbManager.onDataReady(players.GetRange((int) start, (int) count));
        return null;
    }


    public void init()
    {
        lbManager.onLBProviderInit();
    }

    public void onPlayersCountGot(uint playersCount)
    {
    }

    /// <summary>
    /// Returns the entry at the zero-based index given, through the manager callback.
    /// </summary>
    public void requestPrevPlayer(uint position)
    {
        lbManager.onPrevPlayerLoaded(players.GetRange((int) position, 1)[0]);
    }

    public void requestNextPlayer(uint position)
    {
        lbManager.onNextPlayerLoaded(players.GetRange((int) position, 1)[0]);
    }

}
