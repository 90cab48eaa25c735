using System.Collections.Generic;

/// <summary>
/// Where LeaderBoardManager gets the ranking from; rows come back through the manager's onDataReady,
/// onPrevPlayerLoaded and onNextPlayerLoaded.
/// </summary>
public interface ILeaderBoardProvider {

	void init ();

	uint getPlayersCount ();

	uint getMyPosition ();

	List<LeaderBoardItemTO> getPlayers (uint start, uint count);

	void onPlayersCountGot (uint playersCount);

	void requestPrevPlayer (uint position);

	void requestNextPlayer (uint position);
}
