/*
 * Backs the leaderboard with Unity's Social API. init authenticates if needed, then loads the
 * local user's score to get a zero-based position and asks GCController for the player count. When
 * the count arrives through onPlayersCountGot, the position is clamped and the manager is told the
 * provider is ready. Page and neighbour requests each set the leaderboard's range and load scores,
 * then load the matching user profiles before handing the items to the manager; getPlayers itself
 * returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

/**
 * Для того, чтобы получить список пользователей, в том числе и себя, нужно использовать Range. 
 * Больше чем 15 за один раз list.range.count больше 15 не получить.
 * Общее количество игроков получить тоже нельзя. Получить себя из списка тоже нельзя. Только через LeaderBoard.userScore. Что неизвестностей дает раздел LEADERBOARD.USER_SCORE: The user Score or null if leaderboard is not loaded or LeaderBoard type is not LeaderBoard. Which is the case for GooglePlayGames platform.
 */


public class GCLeaderBoardProvider : ILeaderBoardProvider
{
    public static string LEADERBOARD_ID = "net.prilenix.totemos.highscores";
    private ILeaderboard leaderboard;
    private uint playersCount;
    private uint myPosition;
    private LeaderBoardManager lbManager;
    private string myUserId;
    private List<LeaderBoardItemTO> players;
    /// <summary>
    /// Items of the last loaded page keyed by user id, so that loaded profiles can be matched back
    /// to their items.
    /// </summary>
    private Dictionary<string, LeaderBoardItemTO> userScores;

    public GCLeaderBoardProvider(LeaderBoardManager lbManager)
    {
        Debug.Log("GCLeaderBoardProvider");
        this.lbManager = lbManager;
    }
    
    void ProcessAuthentication(bool success)
    {
        Debug.Log("ProcessAuthentication: " + success);
        // On failure nothing further runs, and the manager is never told the provider is ready.
        if (success)
        {
            Debug.Log("Authenticated");
            // Saved so that the local user's entry can be marked in later pages.
            myUserId = Social.localUser.id;
            leaderboard = Social.CreateLeaderboard();
            leaderboard.id = LEADERBOARD_ID;
            leaderboard.LoadScores(result =>
                                   {
                // Converts the one-based rank to a zero-based position; a player with no score has
                // rank 0 and is placed after the last player once the count is known.
                IScore myScore = leaderboard.localUserScore;
                myPosition = myScore != null && myScore.rank > 0 ? (uint)(myScore.rank - 1) : uint.MaxValue;
                Debug.Log("MY POSITION: " + myPosition);
                GCController.getPlayersCount();
            });
        }
        else
        {
            Debug.Log("Failed to authenticate");
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public uint getPlayersCount()
    {
        return playersCount;
    }

    public uint getMyPosition()
    {
        return myPosition;
    }

    /// <summary>
    /// Range.from is one-based, so a zero-based start of 0 loads ranks from 1.
    /// </summary>
    public List<LeaderBoardItemTO> getPlayers(uint start, uint count)
    {
        Range range = new Range(); 
        range.from = (int)start + 1;
        range.count = (int)count;
        leaderboard.range = range;
        leaderboard.LoadScores(onScoresLoaded);
        return null;
    }

    public void init()
    {
        // Skips authentication when the user is already signed in and goes straight to loading.
        if (!Social.localUser.authenticated)
        {
            Debug.Log("GC AUTH");
            Social.localUser.Authenticate(ProcessAuthentication);
        }
        else
        {
            ProcessAuthentication(true);
        }
    }

    private void onScoresLoaded(bool result)
    {
        Debug.Log("onScoresLoaded: " + result);
        List<LeaderBoardItemTO> players = new List<LeaderBoardItemTO>();
        // Both collections are reset before the result check, so a failed load leaves them empty
        // and sends nothing to the manager.
        userScores = new Dictionary<string, LeaderBoardItemTO>();
        if (!result)
        {
            return;
        }
        List<string> userIds = new List<string>();
        Debug.Log("Count: " + leaderboard.scores.Length);
        foreach (IScore s in leaderboard.scores)
        {
            LeaderBoardItemTO item = new LeaderBoardItemTO(s, s.userID.Equals(myUserId));
            players.Add(item);
            userIds.Add(s.userID);
            userScores.Add(s.userID, item);
        }
        string[] userIdsArray = new string[userIds.Count];
        userIds.CopyTo(userIdsArray, 0);
        // Items reach the manager only after the profiles load, each with its name taken from its
        // profile.
        Social.LoadUsers(userIdsArray, profs => 
                         {
            Debug.Log("Profiles loaded");
            Debug.Log(profs.Length);
            foreach (UserProfile p in profs)
            {
                Debug.Log(p.id + ": " + p.userName);
                LeaderBoardItemTO item = userScores[p.id];
                if (item != null)
                {
                    Debug.Log("Item found");
                    item.setProfile(p);
                }
                GCController.checkPhoto(p.id);
            }
            Debug.Log("dataReady: " + players.Count);
            onProfilesLoaded(players);
        });
    }

    private void onProfilesLoaded(List<LeaderBoardItemTO> list)
    {
        lbManager.onDataReady(list);
    }

    /// <summary>
    /// Loads the single entry at a zero-based position, converted to the one-based Range.from, and
    /// replaces whatever range the last request set; the result goes to onPrevPlayerLoaded.
    /// </summary>
    public void requestPrevPlayer(uint position)
    {
        Range range = new Range(); 
        range.from = (int)position + 1;
        range.count = 1;
        leaderboard.range = range;
        leaderboard.LoadScores(onPrevPlayerLoaded);
    }

    public void requestNextPlayer(uint position)
    {
        Range range = new Range(); 
        range.from = (int)position + 1;
        range.count = 1;
        leaderboard.range = range;
        leaderboard.LoadScores(onNextPlayerLoaded);
    }

    /// <summary>
    /// For example, a uint.MaxValue position with 40 players becomes 40, while a real position such
    /// as 7 stays 7; the manager is started after the clamp.
    /// </summary>
    public void onPlayersCountGot(uint playersCount)
    {
        this.playersCount = playersCount;
        myPosition = Math.Min(myPosition, playersCount);
        lbManager.onLBProviderInit();
    }

    /// <summary>
    /// Builds the item from the one loaded score, not marked as the local user, and passes it on
    /// only after its profile loads.
    /// </summary>
    public void onPrevPlayerLoaded(bool result) {
        if (!result)
        {
            return;
        }
        LeaderBoardItemTO item = new LeaderBoardItemTO(leaderboard.scores[0], false);
        Social.LoadUsers(new string[] {item.userId}, profs => 
                         {
            UserProfile prof = (UserProfile)profs[0];
            item.setProfile(prof);
            GCController.checkPhoto(prof.id);
            lbManager.onPrevPlayerLoaded(item);
        }
                        );
    }

    /// <summary>
    /// Works like onPrevPlayerLoaded, but hands the item to onNextPlayerLoaded.
    /// </summary>
    public void onNextPlayerLoaded(bool result) {
        if (!result)
        {
            return;
        }
        LeaderBoardItemTO item = new LeaderBoardItemTO(leaderboard.scores[0], false);
        Social.LoadUsers(new string[] {item.userId}, profs => 
                         {
            UserProfile prof = (UserProfile)profs[0];
            item.setProfile(prof);
            GCController.checkPhoto(prof.id);
            lbManager.onNextPlayerLoaded(item);
        }
                        );
    }
    
}
