/*
 * Splits the leaderboard into up to six leagues of position ranges and shows one league at a time,
 * loading one or two pages at once. Start creates the provider if none is set and calls its init.
 * onLBProviderInit reads the player count and position from the provider, builds the leagues,
 * finds the player's league, sets the league buttons and grants the league achievement.
 * displayLeague asks the provider for a window of pages; onDataReady fills the rows and then
 * requests the neighbouring players pinned above and below.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Linq;
using UnityEngine.SocialPlatforms.Impl;

public class LeaderBoardManager : MonoBehaviour, ScrollListener {

    public const string PREV_LEAGUE_PARAM_KEY = "net.prilenix.totemos.prev.league";
    public const int LEAGUES_COUNT = 6;
    public const int SCROLL_DIR_UP = -1;
    public const int SCROLL_DIR_DOWN = 1;
    public const int LEAGUE_STATE_CURRENT = 2;
    public const int LEAGUE_STATE_ACTIVE = 0;
    public const int LEAGUE_STATE_INACTIVE = 1;
    private const string LEAGUE_BUTTONS_SPRITE_LIST_PATH = "sprite-sheets/LeagueButtons";
    public List<League> leagues;
    private UnityEngine.Vector2 defSizeDelta;
    private UnityEngine.Vector3 defPos;
    public RectTransform leaderBoard;
    public Transform leaderBoardContainer;
    public GameObject leaderBoardPrefab;
    public int pageSize = 20;
    public int pagesCount;
    public int displayedLeague;
    private bool defStateSet;
    public Button[] leagueButtons;
    public MultiLayerText leagueNameText;
    private int prevLeague;
    public ScrollRect scrollRect;
    public string[] leagueNames;
    public float scrollOffset;
    public Scrollable scrollable;
    public ILeaderBoardProvider leaderBoardProvider;
    private League currentLeague;
    /// <summary>
    /// The window of loaded pages inside the displayed league, x the first and y the last; it spans
    /// at most two adjacent pages.
    /// </summary>
    private Vector2i pagesOnScreen = new Vector2i(0, 0);
    public bool canChangePage;
    private int myLeague;
    private Sprite[] leagueButtonsSpriteList;
    public Transform prevPlayer;
    public Transform nextPlayer;
    private bool prevDisplayed;
    private bool nextDisplayed;
    private int activeLeaguesCount;
    private string myUserId;
    private Dictionary<string, LeaderBoardItem> players;
    /// <summary>
    /// Indexed by league number, so checkLeagueAchievements needs one entry here for each league.
    /// </summary>
    private List<string /*string achievement id*/> leagueAchievementIds = new List<string> {
        "league1",
        "league2",
        "league3",
        "league4",
        "league5",
        "league6"
    };

    // Use this for initialization
    void Start() {
        leagueButtonsSpriteList = Resources.LoadAll<Sprite>(LEAGUE_BUTTONS_SPRITE_LIST_PATH);
        if (leaderBoardProvider == null) {
            leaderBoardProvider = new GCLeaderBoardProvider(this);
        }
        leaderBoardProvider.init();
    }

    public void onLBProviderInit() {
        myUserId = Social.localUser.id;
        leagues = new List<League>();
        myLeague = -1;
        Debug.Log("Players count: " + getPlayersCount());
        // There is one league per player while there are fewer than six players. Example: 20
        // players give six leagues of 20 / 6 = 3, starting at 0, 3, 6, 9, 12 and 15. The last
        // league ends at 18, so it is widened to 5, and a position of 19 lands in league 5 only
        // through the last-league clause.
        activeLeaguesCount = (int) (getPlayersCount() < LEAGUES_COUNT ? getPlayersCount() : LEAGUES_COUNT);
        for (int i = 0; i < activeLeaguesCount; i++) {
            League league = new League();
            league.startPos = (uint) (i * getLeagueSize());
            league.count = getLeagueSize();
            league.available = league.startPos < getPlayersCount() + 1;
            leagues.Add(league);
            Debug.Log("LEAGUE: " + i + " " + league.startPos + " " + league.count);
            // The last league also takes the remainder past it, which it is widened to below.
            if (getMyPosition() >= league.startPos && (getMyPosition() < league.startPos + league.count || i == activeLeaguesCount - 1) && myLeague == -1) {
                myLeague = i;
                Debug.Log("myLeague: " + myLeague);
            }
        }
        checkLeagueAchievements(myLeague);
        int remainCount = leagues.Count > 0 ? (int) (leagues[leagues.Count - 1].startPos + leagues[leagues.Count - 1].count) : 0;
        if (remainCount < getPlayersCount()) {
            leagues[leagues.Count - 1].count += getPlayersCount() - (uint) remainCount;
        }
        // leagueButtons must hold LEAGUES_COUNT buttons; leagues past activeLeaguesCount get the
        // inactive sprite and cannot be clicked.
        for (int i = 0; i < LEAGUES_COUNT; i++) {
            leagueButtons[i].interactable = i < activeLeaguesCount && leagues[i].available;
            leagueButtons[i].image.sprite = leagueButtonsSpriteList[getLeagueButtonIndex(i, i < activeLeaguesCount && leagues[i].available ? LEAGUE_STATE_ACTIVE : LEAGUE_STATE_INACTIVE)];
        }
        // Leagues with a lower index than the player's own are locked too, so only the own league
        // and the leagues after it can be opened.
        for (int i = 0; i < getMyLeague(); i++) {
            leagueButtons[i].interactable = false;
            leagueButtons[i].image.sprite = leagueButtonsSpriteList[getLeagueButtonIndex(i, LEAGUE_STATE_INACTIVE)];
        }
        // With no players there is no league to display.
        if (getMyLeague() == -1) {
            return;
        }
        // The first display has no other league to reset, so the own league stands for it.
        prevLeague = getMyLeague();
        displayLeague(getMyLeague());
    }

    public void displayLeague(int league) {
        Debug.Log("LEAGUE: " + league);
        // The rect's starting size and position are captured once and restored on every display,
        // because checkPrevAndNextPlayers grows it for the first and last league and those changes
        // must not pile up.
        if (!defStateSet) {
            defSizeDelta = leaderBoard.sizeDelta;
            defPos = leaderBoard.localPosition;
            defStateSet = true;
        }
        leaderBoard.sizeDelta = defSizeDelta;
        leaderBoard.localPosition = defPos;
        displayedLeague = league;
        // Names are stored in reverse league order, so league 0 uses the last name.
        leagueNameText.setText(leagueNames[LEAGUES_COUNT - league - 1]);
        currentLeague = leagues[league];
        checkPrevAndNextPlayers(league);
        pagesCount = (int) (currentLeague.count / pageSize + (currentLeague.count % pageSize > 0 ? 1 : 0));
        pagesCount = (pagesCount == 0 && currentLeague.count > 0) ? 1 : pagesCount;
        Debug.Log("pagesCount: " + pagesCount);
        Utils.clearTransform(leaderBoardContainer);
        // The previously shown league's button returns to the active sprite before the new one
        // gets the current sprite; on the first display both are the same button.
        leagueButtons[prevLeague].image.sprite = leagueButtonsSpriteList[getLeagueButtonIndex(prevLeague, LEAGUE_STATE_ACTIVE)];
        leagueButtons[league].image.sprite = leagueButtonsSpriteList[getLeagueButtonIndex(league, LEAGUE_STATE_CURRENT)];
        prevLeague = league;
        if (league == getMyLeague()) {
            Debug.Log("MY LEAGUE");
            // The offset inside the league is counted from its start, so it holds in the widened
            // last league too.
            int pos = (int) (getMyPosition() - currentLeague.startPos);
            // Loads the player's page and the page above it when there is one, then scrolls to the
            // player's row counted inside the loaded rows. Example with pageSize 20 and pos 45:
            // page 2, pages 1 to 2 are loaded, and row 5 + 20 = 25 is centred.
            int page = pos / pageSize;
            Debug.Log("MY PAGE: " + page);
            pagesOnScreen.x = page;
            pagesOnScreen.y = page;
            if (page > 0) {
                pagesOnScreen.x = page - 1;
            }
            requestSelectedPages();
            int scrollToPos = pos % pageSize + (page > 0 ? pageSize : 0);
            scrollable.scrollTo(scrollToPos, Scrollable.POSITION_CENTER);
        } else {
            Debug.Log("ANOTHER LEAGUE");
            pagesOnScreen.x = 0;
            pagesOnScreen.y = 0;
            if (pagesCount > 1) {
                pagesOnScreen.y = 1;
            }
            requestSelectedPages();
            scrollable.scrollTo(1, Scrollable.POSITION_TOP);
        }
    }

    /// <summary>
    /// Shows pinned rows for the last player of the previous league and the first player of the
    /// next one. Where a neighbour does not exist, its row is hidden and the list grows by one item
    /// height into the free space. For the first league the list is also moved up by that height.
    /// </summary>
    private void checkPrevAndNextPlayers(int league) {
        prevDisplayed = false;
        nextDisplayed = false;
        if (league != 0) {
            prevDisplayed = true;
            prevPlayer.gameObject.SetActive(true);
            LeaderBoardItem prevItem = prevPlayer.GetComponent<LeaderBoardItem>();
            prevItem.makeFixedTop();
        } else {
            prevPlayer.gameObject.SetActive(false);
            Vector3 pos = leaderBoard.localPosition;
            pos.y += scrollable.itemHeight;
            leaderBoard.localPosition = pos;
            Vector2 size = leaderBoard.sizeDelta;
            size.y += scrollable.itemHeight;
            leaderBoard.sizeDelta = size;
        }
        if (league != activeLeaguesCount - 1) {
            nextDisplayed = true;
            nextPlayer.gameObject.SetActive(true);
            LeaderBoardItem nextItem = nextPlayer.GetComponent<LeaderBoardItem>();
            nextItem.makeFixedBottom();
        } else {
            nextPlayer.gameObject.SetActive(false);
            Vector2 size = leaderBoard.sizeDelta;
            size.y += scrollable.itemHeight;
            leaderBoard.sizeDelta = size;
        }
    }

    /// <summary>
    /// Turns a page range into a position range inside the current league, with the end exclusive
    /// and clamped to the league's end. Example: a league starting at 100 with 45 rows, pageSize
    /// 20, pages 1 to 2 give start 120 and end 160 clamped to 145, so 25 players are requested.
    /// </summary>
    private void requestPages(int startPage, int endPage) {
        Debug.Log("PAGES REQUESTED: " + startPage + " " + endPage);
        uint start = (uint) (currentLeague.startPos + startPage * pageSize);
        Debug.Log("START: " + start);
        uint end = (uint) (start + pageSize * (endPage - startPage + 1));
        uint max = currentLeague.startPos + currentLeague.count - 1;
        end = end <= max ? end : max + 1;
        uint count = end - start;
        Debug.Log("REQUEST PLAYERS: " + start + " " + count);
        leaderBoardProvider.getPlayers(start, count);
    }

    public void changePage(int dir) {
        Utils.clearTransform(leaderBoardContainer);
        // From one page the window widens toward the scroll side; from two pages it slides by one,
        // so (2, 3) up becomes (1, 2). At the league's first or last page that edge stays, so (0,
        // 1) up narrows to (0, 0).
        bool samePage = pagesOnScreen.x == pagesOnScreen.y;
        if (dir == SCROLL_DIR_UP) {
            if (pagesOnScreen.x > 0) {
                pagesOnScreen.x--;
            }
            if (!samePage) {
                pagesOnScreen.y--;
            }
        } else if (dir == SCROLL_DIR_DOWN) {
            if (pagesOnScreen.y < pagesCount - 1) {
                pagesOnScreen.y++;
            }
            if (!samePage) {
                pagesOnScreen.x++;
            }
        }
        requestSelectedPages();
    }

    private void requestSelectedPages() {
        // A fresh map, so photo lookups only match rows from this request.
        players = new Dictionary<string, LeaderBoardItem>();
        requestPages(pagesOnScreen.x, pagesOnScreen.y);
    }

    public void onTopReached() {
        if (pagesOnScreen.x != 0 && canChangePage) {
            changePage(SCROLL_DIR_UP);
            // The old top row is now the first row of the second loaded page, at index pageSize,
            // so scrolling it to the top keeps the view where it was.
            scrollable.scrollTo(pageSize, Scrollable.POSITION_TOP);
        }
    }

    public void onBottomReached() {
        if (pagesOnScreen.y != pagesCount - 1 && canChangePage) {
            changePage(SCROLL_DIR_DOWN);
            // Index pageSize is the first row of the newly loaded page, so aligning it to the
            // bottom leaves the previous last row just above it.
            scrollable.scrollTo(pageSize, Scrollable.POSITION_BOTTOM);
        }
    }

    private uint getPlayersCount() {
        return leaderBoardProvider.getPlayersCount();
    }

    private int getMyLeague() {
        return myLeague;
    }

    private uint getMyPosition() {
        return leaderBoardProvider.getMyPosition();
    }

    private uint getLeagueSize() {
        return (uint) (getPlayersCount() >= LEAGUES_COUNT ? getPlayersCount() / LEAGUES_COUNT : 1);
    }

    public int getLeagueButtonIndex(int league, int state) {
        // Sprites sit in rows of LEAGUES_COUNT per state, with leagues in reverse order inside a
        // row: league 0 as current is 6 * 2 + 6 - 1 = 17, and league 5 as active is 0.
        return LEAGUES_COUNT * state + (LEAGUES_COUNT - league) - 1;
    }

    public void onBackClick() {
        GameManager.loadStartScreenStatic();
    }

    public void onPlayersCountGot(string message) {
        Debug.Log("****PLAYERS COUNT: " + message);
        // uint.Parse throws on text that is not a non-negative whole number.
        uint count = uint.Parse(message);
        leaderBoardProvider.onPlayersCountGot(count);
    }

    /// <summary>
    /// The first row added for a user ID is kept, so a pinned neighbour that also appears in the
    /// list does not replace it.
    /// </summary>
    private void addPlayerSafe(string userId, LeaderBoardItem item) {
        if (players.ContainsKey(userId)) {
            return;
        }
        players.Add(userId, item);
    }

    public void onDataReady(List<LeaderBoardItemTO> data) {
        Debug.Log("onDataReady: " + data.Count);
        foreach (LeaderBoardItemTO src in data) {
            GameObject obj = Instantiate(leaderBoardPrefab, leaderBoardContainer);
            LeaderBoardItem item = obj.GetComponent<LeaderBoardItem>();
            item.init(src);
            Debug.Log("AddPlayerD: " + src.userId);
            addPlayerSafe(src.userId, item);
        }
        scrollable.onSizeChanged();
        // Neighbour rows load one after another: the previous player first, whose callback then
        // asks for the next one; without a previous row, the next one is requested here.
        if (prevDisplayed) {
            // startPos - 1 is the last position of the previous league, and the next league's
            // startPos is its first.
            leaderBoardProvider.requestPrevPlayer(currentLeague.startPos - 1);
        } else if (nextDisplayed) {
            leaderBoardProvider.requestNextPlayer(leagues[displayedLeague + 1].startPos);
        }
    }

    public void onPrevPlayerLoaded(LeaderBoardItemTO player) {
        LeaderBoardItem item = prevPlayer.GetComponent<LeaderBoardItem>();
        item.init(player);
        Debug.Log("AddPlayerP: " + player.userId);
        addPlayerSafe(player.userId, item);
        if (nextDisplayed) {
            leaderBoardProvider.requestNextPlayer(leagues[displayedLeague + 1].startPos);
        }
    }

    public void onNextPlayerLoaded(LeaderBoardItemTO player) {
        LeaderBoardItem item = nextPlayer.GetComponent<LeaderBoardItem>();
        item.init(player);
        Debug.Log("AddPlayerN: " + player.userId);
        addPlayerSafe(player.userId, item);
    }

    public void onPhotoExists(string message) {
        Debug.Log("MESSAGE: " + message);
        LeaderBoardItem item;
        players.TryGetValue(message, out item);
        if (item != null) {
            Debug.Log("Item found");
            item.updatePhoto();
        }
    }

    public void onHelpClick() {
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// Only a change of league since the last stored one grants anything, so a league is not
    /// rewarded twice in a row; no league (-1) changes nothing.
    /// </summary>
    public void checkLeagueAchievements(int league) {
        int prevLeague = PlayerPrefs.GetInt(PREV_LEAGUE_PARAM_KEY, -1);
        if (league == prevLeague || league == -1) {
            return;
        }
        PlayerPrefs.SetInt(PREV_LEAGUE_PARAM_KEY, league); 
        AchievementList achievements = new AchievementList();
        Achievement achievement = achievements.getById(leagueAchievementIds[league]);
        Dictionary<string, string> parameters = Utils.parseParameters(achievement.parameters);
        string reward = null;
        // The reward is a parameter key outside the consumable.bonus. group; if several exist, the
        // last one visited wins. Its value is parsed with the invariant culture, so a '.' decimal
        // point reads the same under every locale.
        foreach (string s in parameters.Keys) {
            if (!s.StartsWith("consumable.bonus.")) {
                reward = s;
            }
        }
        PlayerPrefs.SetFloat("net.prilenix.totemos." + reward, float.Parse(parameters[reward], System.Globalization.CultureInfo.InvariantCulture));
        string nowDate = DateTime.Now.ToString("dd.MM.yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);
        // Only the current league's achievement keeps a date; the previous league's date is
        // cleared.
        if (prevLeague > -1) {
            PlayerPrefs.SetString(leagueAchievementIds[prevLeague] + ".date", string.Empty);
        }
        PlayerPrefs.SetString(achievement.achievementId + ".date", nowDate);
        if (parameters.ContainsKey("consumable.bonus.moves")) {
            string flagKey = "net.prilenix.totemos.consumable.bonus.moves" + league + ".applied";
            int bonusApplied = PlayerPrefs.GetInt(flagKey, 0);
            // The flag is kept per league, so returning to a league never adds its bonus moves a
            // second time.
            if (bonusApplied != 1) {
                int startMovesCount = PlayerPrefs.GetInt(GameController.START_MOVES_COUNT_PARAM_KEY, GameController.DEF_START_MOVES);
                startMovesCount += int.Parse(parameters["consumable.bonus.moves"]);
                PlayerPrefs.SetInt(GameController.START_MOVES_COUNT_PARAM_KEY, startMovesCount);
                PlayerPrefs.SetInt(flagKey, 1);
                PlayerPrefs.SetInt(GameController.START_MOVES_COUNT_PARAM_KEY + ".initialized", 1);
            }
        }
    }
}

/// <summary>
/// A block of count leaderboard positions starting at startPos; available is set while startPos is
/// not past the player count.
/// </summary>
public class League
{

    public uint startPos;
    public uint count;
    public bool available;

}
