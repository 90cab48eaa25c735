/*
 * Builds a six-league view of a leaderboard from the player count and the local player's rank, and
 * keeps the local high score in step with the leaderboard service. The manager creates the
 * provider in Start. The provider signs in, fetches the player count and then the player's score,
 * and only then calls back onLBProviderInit. That method splits players into leagues, grants the
 * league reward, sets up the league buttons and shows the player's own league and details. Button
 * sprites come from one loaded sheet, indexed by league and state, and the static high-score
 * methods work on stored preferences and the wrapper alone.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using System;
using System.Collections;

/**
 * Стратегия:
 * - Количество игроков делится на 6
 * - Топ 50% = 3 лиги (1, 2, 3), вторая половина 3 лиги (4, 5, 6)
 * - Получаем количество и ранк текущего игрока. Определяем, в какой он лиге. Устанавливаем активную вкладку на эту лигу. Лиги меньше текущей не доступны
 * - Внутри лиги по порядку нумеруется позиция игрока из этой лиги
 * 
 */
public class AndroidLeaderboardManager : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key holding the last league rewarded; checkLeagueAchievements compares against
    /// it, so a league's reward is applied only when the league changes.
    /// </summary>
    public const string PREV_LEAGUE_PARAM_KEY = "net.prilenix.totemos.prev.league";
    private const string LEAGUE_BUTTONS_SPRITE_LIST_PATH = "sprite-sheets/LeagueButtons";
    public const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
    public const int LEAGUES_COUNT = 6;
    /// <summary>
    /// The state values are rows in the sprite sheet: getLeagueButtonIndex multiplies the state by
    /// LEAGUES_COUNT, so state 0 picks sprites 0–5, state 1 picks 6–11 and state 2 picks 12–17.
    /// </summary>
    public const int LEAGUE_STATE_CURRENT = 2;
    public const int LEAGUE_STATE_ACTIVE = 0;
    public const int LEAGUE_STATE_INACTIVE = 1;
    /// <summary>
    /// Filled by onLBProviderInit only when the player has a position; it then holds
    /// activeLeaguesCount entries, and it stays empty otherwise.
    /// </summary>
    public List<League> leagues;
    public int displayedLeague;
    /// <summary>
    /// Six buttons are expected, one per league and indexed by league number, since the loops index
    /// them 0 to 5.
    /// </summary>
    public Button[] leagueButtons;
    public MultiLayerText leagueNameText;
    /// <summary>
    /// Indexed in reverse, so league 0 reads the last name.
    /// </summary>
    public string[] leagueNames;
    public Text nameText;
    public Text rankText;
    public Text leagueRankText;
    public Text scoreText;
    public Image playerIcon;
    public static string LAST_REPORTED_HIGHSCORE_PARAM_KEY = "net.prilenix.totempuzzle.last.reported.highscore";
    /// <summary>
    /// Button last shown in the current state; it is reset to the active sprite when another league
    /// is displayed.
    /// </summary>
    private int prevLeague;
    private AndroidLeaderboardProvider leaderBoardProvider;
    private League currentLeague;
    /// <summary>
    /// Zero-based league of the local player, or -1 when the player has no position.
    /// </summary>
    private int myLeague;
    private Sprite[] leagueButtonsSpriteList;
    private int activeLeaguesCount;
    private List<string> leagueAchievementIds;

    public AndroidLeaderboardManager()
    {
        // Achievement ids by league index, used to look up the reward and to key the stored unlock
        // dates.
        leagueAchievementIds = new List<string>()
        {
            "league1", "league2", "league3", "league4", "league5", "league6",
        };
    }

    void Start()
    {
        nameText.text = string.Empty;
        rankText.text = string.Empty;
        leagueRankText.text = string.Empty;
        scoreText.text = string.Empty;
        // The sheet needs at least 3 × LEAGUES_COUNT sprites, one for each league and state.
        leagueButtonsSpriteList = Resources.LoadAll<Sprite>(LEAGUE_BUTTONS_SPRITE_LIST_PATH);
        // Nothing else is set up here; the rest waits for the provider to call onLBProviderInit
        // once its requests finish.
        leaderBoardProvider = new AndroidLeaderboardProvider(this);
        leaderBoardProvider.init();
    }

    public void onLBProviderInit()
    {
        Debug.Log("onLBProviderInit()");
        leagues = new List<League>();
        myLeague = -1;
        Debug.Log("Players count: " + getPlayersCount());
        // getMyPosition is the provider's rank minus one, so a rank of 0 gives -1 and no league.
        bool hasOwnLeague = getMyPosition() >= 0;
        // With fewer than six players each player gets a league of one; for example, 4 players
        // give 4 active leagues.
        activeLeaguesCount = (int) (getPlayersCount() < LEAGUES_COUNT ? getPlayersCount() : LEAGUES_COUNT);
        if (hasOwnLeague)
        {
            for (int i=0; i<activeLeaguesCount; i++)
            {
                League league = new League();
                // With 20 players the league size is 20 / 6 = 3, so the leagues start at 0, 3, 6,
                // 9, 12 and 15, each 3 long; the last one is widened to 5 below.
                league.startPos = (uint)(i * getLeagueSize());
                league.count = getLeagueSize();
                league.available = league.startPos < getPlayersCount() + 1;
                leagues.Add(league);
                Debug.Log("LEAGUE: " + i + " " + league.startPos + " " + league.count);
                // The myLeague check keeps the first league whose range contains the position; the
                // last league also takes the remainder past it, which it is widened to below.
                if (getMyPosition() >= league.startPos && (getMyPosition() < league.startPos + league.count || i == activeLeaguesCount - 1) && myLeague == -1)
                {
                    myLeague = i;
                    Debug.Log("myLeague: " + myLeague);
                }
            }
        }
        // Runs with -1 when there is no position, which the method ignores.
        checkLeagueAchievements(myLeague);
        if (hasOwnLeague)
        {
            // Worked: 15 + 3 = 18 < 20, so the last league gets 2 more and spans positions 15 to
            // 19.
            int lastPos = (int)(leagues[leagues.Count - 1].startPos + leagues[leagues.Count - 1].count);
            if (lastPos < getPlayersCount())
            {
                leagues[leagues.Count-1].count += (getPlayersCount() - (uint)lastPos);
            }
        }
        for (int i=0; i<LEAGUES_COUNT; i++)
        {
            // Only the own league's button accepts clicks; with no position every button is
            // disabled.
            leagueButtons[i].interactable = i == myLeague;
            // Leagues past the active count, such as leagues 4 and 5 with 4 players, take the
            // inactive sprite.
            leagueButtons[i].image.sprite = leagueButtonsSpriteList[getLeagueButtonIndex(i, i < activeLeaguesCount && i < leagues.Count && leagues[i].available ? LEAGUE_STATE_ACTIVE : LEAGUE_STATE_INACTIVE)];
        }
        if (hasOwnLeague)
        {
	        // Leagues above the player's, which have lower indices, are shown inactive and stay
	        // unclickable.
	        for (int i=0; i<getMyLeague(); i++)
	        {
	            leagueButtons[i].interactable = false;
	            leagueButtons[i].image.sprite = leagueButtonsSpriteList[getLeagueButtonIndex(i, LEAGUE_STATE_INACTIVE)];
	        }
	        // The first display has no other league to reset, so the own league stands for it.
	        prevLeague = getMyLeague();
	        displayLeague(getMyLeague());
    	}
        displayPlayerInfo();
    }

    /// <summary>
    /// Expects onLBProviderInit to have filled leagues and set prevLeague, since both are indexed
    /// here; the current-state sprite moves from the previous button to this one.
    /// </summary>
    public void displayLeague(int league)
    {
        Debug.Log("LEAGUE: " + league);
        displayedLeague = league;
        // Names run in reverse: league 0 shows leagueNames[5].
        leagueNameText.setText(leagueNames[LEAGUES_COUNT - league - 1]);
        currentLeague      = leagues[league];
        leagueButtons[prevLeague].image.sprite = leagueButtonsSpriteList[getLeagueButtonIndex(prevLeague, LEAGUE_STATE_ACTIVE)];
        leagueButtons[league].image.sprite = leagueButtonsSpriteList[getLeagueButtonIndex(league, LEAGUE_STATE_CURRENT)];
		prevLeague = league;
        // Position within the league, counted from its start; in the 20-player example position 7
        // gives 7 - 6 = 1, the second place in league 2.
        leagueRank = (int)(getMyPosition() - currentLeague.startPos);
    }

    private uint getPlayersCount()
    {
        return leaderBoardProvider.getPlayersCount();
    }

    private int getMyLeague()
    {
        return myLeague;
    }

    /// <summary>
    /// Turns the provider's one-based rank into the zero-based position that all the league
    /// arithmetic uses.
    /// </summary>
    private long getMyPosition()
    {
        return leaderBoardProvider.getMyPosition() - 1;
    }

    /// <summary>
    /// Integer division: with 20 players each league holds 3, and onLBProviderInit gives the
    /// remainder to the last league.
    /// </summary>
    private uint getLeagueSize()
    {
        return (uint)(getPlayersCount() >= LEAGUES_COUNT ? getPlayersCount() / LEAGUES_COUNT : 1);
    }

    /// <summary>
    /// Sprites run in rows of six per state, with leagues in reverse: league 0 active is index 5,
    /// and league 5 current is 2 × 6 + 0 = 12.
    /// </summary>
    public int getLeagueButtonIndex(int league, int state)
    {
        return LEAGUES_COUNT * state + (LEAGUES_COUNT - league) - 1;
    }

    public void onBackClick()
    {
        GameManager.loadStartScreenStatic();
    }

    public void onPlayersCountGot(string message)
    {
        Debug.Log("****PLAYERS COUNT: " + message);
        uint count = uint.Parse(message);
    }

    /// <summary>
    /// The reward is granted only when the league differs from the one stored; the new league is
    /// stored before the reward is applied. No league (-1) changes nothing.
    /// </summary>
    public void checkLeagueAchievements(int league)
    {
        // The league stored by the last change, or -1 when none has been stored.
        int prevLeague = PlayerPrefs.GetInt(PREV_LEAGUE_PARAM_KEY, -1);
        if (league == prevLeague || league == -1)
        {
            return;
        }
        PlayerPrefs.SetInt(PREV_LEAGUE_PARAM_KEY, league);
        AchievementList list = new AchievementList();
        Achievement achievement = list.getById(leagueAchievementIds[league]);
        Dictionary<string, string> attrsData = Utils.parseParameters(achievement.parameters);
        string attr = null;
        // The reward attribute is the last key outside the bonus prefix; bonus keys are handled
        // further down.
        foreach (string key in attrsData.Keys)
        {
            if (!key.StartsWith("consumable.bonus."))
            {
                attr = key;
            }
        }

        // The value is parsed with the invariant culture, so a decimal point is expected whatever
        // the device locale.
        PlayerPrefs.SetFloat("net.prilenix.totemos." + attr, float.Parse(attrsData[attr], System.Globalization.CultureInfo.InvariantCulture));

        string unlockDate = DateTime.Now.ToString("dd.MM.yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);
        if (prevLeague > -1)
        {
            // Only the newest league keeps an unlock date; the date of the league stored before is
            // cleared.
            PlayerPrefs.SetString(leagueAchievementIds[prevLeague] + ".date", string.Empty);
        }
        PlayerPrefs.SetString(achievement.achievementId + ".date", unlockDate);

        if (attrsData.ContainsKey("consumable.bonus.moves"))
        {
            // The per-league flag lets the bonus moves apply once per league, even if the player
            // leaves that league and later returns.
            string flagKey = "net.prilenix.totemos.consumable.bonus.moves" + league + ".applied";
            int bonusApplied = PlayerPrefs.GetInt(flagKey, 0);
            if (bonusApplied != 1)
            {
                // Adds the bonus to the stored starting moves, or to the default when none is
                // stored.
                int bonusMovesCount = PlayerPrefs.GetInt(GameController.START_MOVES_COUNT_PARAM_KEY, GameController.DEF_START_MOVES);
                bonusMovesCount += int.Parse(attrsData["consumable.bonus.moves"]);
                PlayerPrefs.SetInt(GameController.START_MOVES_COUNT_PARAM_KEY, bonusMovesCount);
                PlayerPrefs.SetInt(flagKey, 1);
            }
        }
    }

    /// <summary>
    /// Relies on onLBProviderInit having run; league fields are read only when the position is 0 or
    /// more, the same test under which currentLeague was set.
    /// </summary>
    private void displayPlayerInfo()
    {
        nameText.text = leaderBoardProvider.playerData["name"];
        // Shown one-based, so position 7 of 20 players reads as 8 of 20.
        rankText.text = getMyPosition() >= 0 ? string.Empty + (getMyPosition() + 1) + " из " + getPlayersCount() : string.Empty;
        leagueRankText.text = getMyPosition() >= 0 ? string.Empty + (leagueRank + 1) + " из " + currentLeague.count : string.Empty;
        scoreText.text = getMyPosition() >= 0 ? string.Empty + leaderBoardProvider.getMyScore() : "Вы еще не отправили рекорд";
        bool hasIcon = bool.Parse(leaderBoardProvider.playerData["hasIcon"]);
        Debug.Log(hasIcon);
        if (hasIcon)
        {
            Debug.Log("hasIcon");
            string iconUrl = leaderBoardProvider.playerData["iconImage"];
            if (!string.IsNullOrEmpty(iconUrl))
            {
                Debug.Log(iconUrl);
                StartCoroutine(updateIcon(iconUrl));
            }
        }
    }

    IEnumerator updateIcon(string url)
    {
    	Debug.Log("loading...");
        // The coroutine resumes once the download completes, and the texture is taken before the
        // request is disposed.
        WWW www = new WWW(url);
        yield return www;
        Debug.Log("loaded");
        Texture2D icon = www.texture;
        www.Dispose();
        if (icon != null)
        {
            // The pivot (1, 1) is the sprite's top-right corner.
            playerIcon.sprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(1, 1));
            Debug.Log("UPDATED");
        }
    }

    public void showLeaderboard()
    {
        GPGSWrapper.showLeaderboard();
    }

    private int leagueRank;

    /// <summary>
    /// Shows the stored high score at once. With a connection it then compares it with the
    /// service's score: a higher service score replaces the local one and counts as reported, and
    /// otherwise a local score above the last reported one is sent.
    /// </summary>
    public static void updateHighScore(Text text)
    {
        Debug.Log("*****updateHighScore");
        int localHighScore     = PlayerPrefs.GetInt(GameController.HIGHSCORE_PARAM_KEY, 0);
        Debug.Log("Local: " + localHighScore);
        int lastReportedHighScore = PlayerPrefs.GetInt(LAST_REPORTED_HIGHSCORE_PARAM_KEY, 0);
        Debug.Log("Last reported: " + lastReportedHighScore);
        if (text != null)
        {
            text.text = string.Empty + localHighScore;
        }
        if (Utils.checkForInternetConnection())
        {
            Debug.Log("Con & auth OK");
            GPGSWrapper.requestMyScore(delegate (string scoreData) {
                Debug.Log("onMyScoreGot()");
                if (!string.IsNullOrEmpty(scoreData))
                {
                    Debug.Log("score data loaded");
                    string scoreStr = Utils.extractParamValue(scoreData, "score");
                    if (scoreStr != null)
                    {
                        long playerScore = long.Parse(scoreStr);
                        Debug.Log("GC: " + playerScore);
                        if (playerScore > localHighScore)
                        {
                            Debug.Log("Update local");
                            localHighScore = (int)playerScore;
                            PlayerPrefs.SetInt(GameController.HIGHSCORE_PARAM_KEY, localHighScore);
                            PlayerPrefs.SetInt(LAST_REPORTED_HIGHSCORE_PARAM_KEY, localHighScore);
                            if (text != null)
                            {
                                text.text = string.Empty + localHighScore;
                            }
                        }
                        else
                        {
                            Debug.Log("Check report");
                            // The last-reported check keeps an unchanged score from being sent
                            // again; for example, a local 500 with 500 last reported sends
                            // nothing.
                            if (localHighScore > 0 && localHighScore > lastReportedHighScore)
                            {
                                Debug.Log("Report");
                                reportScore(localHighScore);
                            }
                        }
                    }
                }
            });
        }
    }

    private static void reportScore(int score)
    {
        Debug.Log("Reporting score " + score + " on leaderboard " + LEADERBOARD_ID);
        // The last-reported value changes only inside this callback, so if the callback never
        // runs, a later call sends the score again.
        GPGSWrapper.reportScore(score, delegate (string result) {
            Debug.Log("Reported score successfully");
                PlayerPrefs.SetInt(LAST_REPORTED_HIGHSCORE_PARAM_KEY, score);
        });
    }
}

/**
 * Осуществляет общение с сервером ведения таблиц лидеров
 */
public class AndroidLeaderboardProvider
{
    private AndroidLeaderboardManager leaderboardManager;
    private uint playersCount;
    public Dictionary<string, string> playerData = new Dictionary<string, string>();
    private Dictionary<string, string> playerScoreData = new Dictionary<string, string>();

    /// <summary>
    /// Keeps the manager so the provider can call back onPlayersCountGot and onLBProviderInit.
    /// </summary>
    public AndroidLeaderboardProvider(AndroidLeaderboardManager manager)
    {
        leaderboardManager = manager;
    }
    
    public void init()
    {
        Debug.Log("LBProvider init");
        onSignIn();
    }

    /// <summary>
    /// Player data is read at once; if that string is empty, playerData keeps its earlier contents.
    /// The count and score requests then chain through callbacks: count first, then score, then the
    /// manager's init.
    /// </summary>
    public void onSignIn()
    {
        Debug.Log("onSignIn()");
        string playerDataStr = GPGSWrapper.getMyData();
        if (!string.IsNullOrEmpty(playerDataStr))
        {
            playerData = Utils.parseParametersEscaped(playerDataStr);
            Debug.Log("player data loaded");
        }
        GPGSWrapper.requestPlayersCount(new GPGSWrapper.LongValueListener(onPlayersCountGot));
    }

    public void onPlayersCountGot(long count)
    {
        Debug.Log("Players count got: " + count);
        playersCount = (uint)count;
        leaderboardManager.onPlayersCountGot(string.Empty + count);
        // The score request starts only after the count is stored, so the count is ready before
        // the manager runs.
        GPGSWrapper.requestMyScore(new GPGSWrapper.UniversalMessageListener(onMyScoreGot));
    }

    public void onMyScoreGot(string scoreData)
    {
        Debug.Log("onMyScoreGot()");
        if (!string.IsNullOrEmpty(scoreData))
        {
            Debug.Log("score data loaded");
            // On empty data the earlier score data is kept, and it starts empty.
            playerScoreData = Utils.parseParametersEscaped(scoreData);
        }
        // Called whether or not score data arrived.
        leaderboardManager.onLBProviderInit();
    }

    public uint getPlayersCount()
    {
        return playersCount;
    }

    /// <summary>
    /// Returns the service's one-based rank unchanged; the manager subtracts one.
    /// </summary>
    public long getMyPosition()
    {
        return long.Parse(playerScoreData["rank"]);
    }

    public long getMyScore()
    {
        return long.Parse(playerScoreData["score"]);
    }
}
