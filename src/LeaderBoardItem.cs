/*
 * Displays one leaderboard row: position, name, score, an optional photo and a highlight for the
 * local player. The constructors only carry values. A row placed in the scene takes those values
 * through init, which copies the fields and writes the texts. setProfile and updatePhoto later add
 * the name and picture once the profile arrives.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms.Impl;

public class LeaderBoardItem : MonoBehaviour {

    public const int MAX_NAME_LENGTH = 14;

    public Image highlight;
    public Image photo;
    public Text positionText;
    public Text nameText;
    public Text scoreText;
    public int position;
    public string score;
    public bool me = false;
    public string userId;
    public GameObject topDelimiter;
    public GameObject bottomDelimiter;

    private UserProfile profile;

    public LeaderBoardItem() {
        
    }

    public LeaderBoardItem(int position, string name, string score, bool me, Texture2D image, string userId) {
        this.position = position;
        this.me = me;
        // The name is stored as the object name, and init reads it back through src.name.
        this.name = name;
        this.score = score;
        this.userId = userId;
    }

    public LeaderBoardItem(IScore score, bool me) {
        this.score = score.formattedValue;
        position = score.rank;
        userId = score.userID;
        this.me = me;
    }

    public void init(LeaderBoardItem src) {
        this.score = src.score;
        this.position = src.position;
        userId = src.userId;
        me = src.me;
        positionText.text = string.Empty + position;
        setNameText(src.name);
        scoreText.text = score;
        highlight.gameObject.SetActive(me);
    }

    public void init(LeaderBoardItemTO src) {
        this.score = src.score;
        this.position = src.position;
        userId = src.userId;
        me = src.me;
        // Keeping the profile lets a later updatePhoto use its image.
        profile = src.getProfile();
        positionText.text = string.Empty + position;
        setNameText(src.name);
        scoreText.text = score;
        highlight.gameObject.SetActive(me);
        positionText.gameObject.SetActive(true);
        nameText.gameObject.SetActive(true);
        scoreText.gameObject.SetActive(true);
    }

    public void setProfile(UserProfile profile) {
        this.profile = profile;
        setNameText(profile.userName);
    }

    public void updatePhoto() {
        Debug.Log("PROFILE SET: " + (profile != null));
        if (profile != null && profile.image != null) {
            // The sprite covers the whole texture with its pivot at the centre.
            photo.sprite = Sprite.Create(profile.image, new Rect(0, 0, profile.image.width, profile.image.height), new Vector2(0.5f, 0.5f));
        }
    }

    public void makeFixedBottom() {
        topDelimiter.SetActive(true);
    }

    public void makeFixedTop() {
        bottomDelimiter.SetActive(true);
    }


    /// <summary>
    /// Names longer than MAX_NAME_LENGTH are cut to 11 characters plus "...", so the result is
    /// exactly 14 long; for example, "AVeryLongPlayerName" becomes "AVeryLongPl...". Null or empty
    /// text is written unchanged.
    /// </summary>
    private void setNameText(string text) {
        if (!string.IsNullOrEmpty(text) && text.Length > MAX_NAME_LENGTH) {
            nameText.text = text.Substring(0, MAX_NAME_LENGTH - 3) + "...";
        } else {
            nameText.text = text;
        }
    }

}
