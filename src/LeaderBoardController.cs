/*
 * Builds a leaderboard screen from the Social platform leaderboard and keeps the stored high score
 * in step with it. Start loads the row prefab and authenticates the local user. On success,
 * ProcessAuthentication syncs the high score and then loadScores fills the container with one row
 * per score. Rows are kept in userScores by user ID, so the later profile callback and
 * onPhotoExists can find the row for a given user. PlayerPrefs holds both the local best score and
 * the last reported score, and updateHighScore compares the two to decide whether to report.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Specialized;
using System;
using UnityEngine.SocialPlatforms.Impl;

public class LeaderBoardController : MonoBehaviour {

    private static string LEADER_BOARD_ITEM_PREFAB_PATH = "Prefabs/LeaderBoardItem";
    public static string TEST_LEADERBOARD_ID = "net.prilenix.totemos.highscores";
    public static string LAST_REPORTED_HIGHSCORE_PARAM_KEY = "net.prilenix.totempuzzle.last.reported.highscore";
    public Transform leaderBoardContainer;
    /// <summary>
    /// Loaded in Start; showMore and loadScores instantiate it, so they rely on Start having run
    /// first.
    /// </summary>
    public static GameObject leaderBoardPrefab;
    public int pageSize;
    private int curIdx;
    private int myPosition = 4;
    private string myUserId;
    /// <summary>
    /// Maps a user ID to the LeaderBoardItem row shown for it; it is replaced on each loadScores
    /// and read by the profile callback and onPhotoExists.
    /// </summary>
    private IDictionary userScores;

    // Use this for initialization
    void Start() {
        leaderBoardPrefab = Resources.Load<GameObject>(LEADER_BOARD_ITEM_PREFAB_PATH);

        if (!Social.localUser.authenticated) {
            Debug.Log("GC AUTH");
            // Authentication is asynchronous and ProcessAuthentication runs later with the result;
            // the already-authenticated branch calls it directly so both paths end the same way.
            Social.localUser.Authenticate(ProcessAuthentication);
        } else {
            ProcessAuthentication(true);
        }
    }

    // Update is called once per frame
    void Update() {

    }

    public void showMore() {
        for (int i = 0; i < pageSize; i++) {
            GameObject obj = Instantiate(leaderBoardPrefab, leaderBoardContainer);
            // curIdx += 1 numbers rows continuously across calls, so a second call continues from
            // pageSize + 1; the highlight goes to the row whose index in this call, counted from
            // 1, equals myPosition.
            LeaderBoardItem item = new LeaderBoardItem(curIdx += 1, "Name", "10000", i + 1 == myPosition, null, string.Empty);
            obj.GetComponent<LeaderBoardItem>().init(item);
        }
    }

    /// <summary>
    /// The higher of the stored and platform scores wins locally, and a local score above the last
    /// reported one is sent. Example: local 500, last reported 300, platform 400 reports 500;
    /// platform 700 instead sets local and last reported to 700. When the platform score is 0 or
    /// below nothing is reported. A given text shows the local score at once and again after an
    /// update.
    /// </summary>
    public static void updateHighScore(Text text) {
        Debug.Log("*****updateHighScore");
        int localHighScore = PlayerPrefs.GetInt(GameController.HIGHSCORE_PARAM_KEY, 0);
        Debug.Log("Local: " + localHighScore);
        int lastReportedHighScore = PlayerPrefs.GetInt(LAST_REPORTED_HIGHSCORE_PARAM_KEY, 0);
        Debug.Log("Last reported: " + lastReportedHighScore);
        if (text != null) {
            text.text = string.Empty + localHighScore;
        }
        if (Utils.checkForInternetConnection() && Social.localUser.authenticated) {
            Debug.Log("Con & auth OK");
            ILeaderboard lb = Social.CreateLeaderboard();
            lb.id = TEST_LEADERBOARD_ID;
            // Range (1, 1) asks for a single entry, since only localUserScore is read from the
            // result.
            lb.range = new Range(1, 1);
            lb.LoadScores(result => {
                long GCHighScore = lb.localUserScore.value;
                Debug.Log("LB updated: " + result);
                if (GCHighScore > 0) {
                    Debug.Log("GC: " + GCHighScore);
                    if (GCHighScore > localHighScore) {
                        Debug.Log("Update local");
                        localHighScore = (int) GCHighScore;
                        PlayerPrefs.SetInt(GameController.HIGHSCORE_PARAM_KEY, localHighScore);
                        // The adopted score came from the platform, so it is also marked as
                        // reported to keep the else branch from sending it back.
                        PlayerPrefs.SetInt(LAST_REPORTED_HIGHSCORE_PARAM_KEY, localHighScore);
                        if (text != null) {
                            text.text = string.Empty + localHighScore;
                        }
                    } else {
                        Debug.Log("Check report");
                        if (localHighScore > 0 && localHighScore > lastReportedHighScore) {
                            Debug.Log("Report");
                            reportScore(localHighScore);
                        }
                    }
                }
            });
        }
    }




    private void ProcessAuthentication(bool success) {
        if (success) {
            Debug.Log("Authenticated");
            myUserId = Social.localUser.id;
            updateHighScore(null);
            loadScores();
        } else {
            Debug.Log("Failed to authenticate");
        }
    }

    /// <summary>
    /// On success the score is stored as last reported, which is what updateHighScore compares
    /// against; a failed report leaves it, so a later call tries again.
    /// </summary>
    static private void reportScore(int score) {
        Debug.Log("Reporting score " + score + " on leaderboard " + TEST_LEADERBOARD_ID);
        Social.ReportScore(score, TEST_LEADERBOARD_ID, success => {
            Debug.Log(success ? "Reported score successfully" : "Failed to report score");
            if (success) {
                PlayerPrefs.SetInt(LAST_REPORTED_HIGHSCORE_PARAM_KEY, score);
            }
        });
    }

    public void loadScores() {
        ILeaderboard lb = Social.CreateLeaderboard();
        lb.id = TEST_LEADERBOARD_ID;
        lb.LoadScores(result => {
            if (lb.scores.Length > 0) {
                Debug.Log("Got " + lb.scores.Length + " scores");

                IList userIds = new ArrayList();

                // ListDictionary.Add throws if a user ID repeats among the loaded scores; its
                // indexer returns null for a missing ID, which the null checks below rely on.
                userScores = new ListDictionary();
                foreach (IScore score in lb.scores) {
                    LeaderBoardItem item = new LeaderBoardItem(score, score.userID.Equals(myUserId));
                    GameObject obj = Instantiate(leaderBoardPrefab, leaderBoardContainer);
                    LeaderBoardItem leaderBoardItem = obj.GetComponent<LeaderBoardItem>();
                    leaderBoardItem.init(item);
                    userIds.Add(score.userID);
                    userScores.Add(score.userID, leaderBoardItem);
                }

                var userIdsArr = new string[userIds.Count];
                userIds.CopyTo(userIdsArr, 0);
                // Profiles are fetched in one batch for all loaded IDs; each profile renames its
                // row if one matches, and its ID is passed to GCController.checkPhoto.
                Social.LoadUsers(userIdsArr, profs => {
                    Debug.Log("Profiles loaded");
                    Debug.Log(profs.Length);
                    foreach (UserProfile prof in profs) {
                        Debug.Log(prof.id + ": " + prof.userName);
                        LeaderBoardItem item = (LeaderBoardItem) userScores[prof.id];
                        if (item != null) {
                            Debug.Log("Item found");
                            item.setProfile(prof);
                        }
                        GCController.checkPhoto(prof.id);
                    }
                });
            } else {
                Debug.Log("No scores loaded");
            }
        });
    }

    public void onPhotoExists(string message) {
        Debug.Log("MESSAGE: " + message);
        LeaderBoardItem item = (LeaderBoardItem) userScores[message];
        if (item != null) {
            Debug.Log("Item found");
            item.updatePhoto();
        }
    }
}
