/*
 * Carries one leaderboard entry (rank, score, user id, name and whether it is the local player)
 * together with the UI elements that show it. Items are built from plain values or from a Social
 * API score, take their name and profile through setProfile, and are drawn through init and
 * updatePhoto.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.SocialPlatforms;
using UnityEngine.Events;


[Serializable()]
public class LeaderBoardItemTO
{
    public Image highlight;
    public Image photo;
    public Text positionText;
    public Text nameText;
    public Text scoreText;
    public int position;
    public string score;
    public bool me;
    public string userId;
    public string name;
    private UserProfile profile;

    public LeaderBoardItemTO()
    {
    }

    public LeaderBoardItemTO(int position, string name, string score, bool me, Texture2D image, string userId)
    {
        this.position = position;
        this.me = me;
        this.name = name;
        this.score = score;
        this.userId = userId;
    }

    public LeaderBoardItemTO(IScore score, bool me)
    {
        this.score = score.formattedValue;
        this.position = score.rank;
        this.userId = score.userID;
        this.me = me;
    }

    /// <summary>
    /// Copies rank, score, id and the local flag from the source but writes the item's own name, so
    /// a constructor or setProfile must have set it first; the highlight shows only for the local
    /// player.
    /// </summary>
    public void init(LeaderBoardItem src)
    {
        score = src.score;
        position = src.position;
        userId = src.userId;
        me = src.me;
        positionText.text = string.Empty + position;
        nameText.text = name;
        scoreText.text = score;
        highlight.gameObject.SetActive(me);
    }

    public void setProfile(UserProfile profile)
    {
        this.profile = profile;
        name = profile.userName;
    }

    /// <summary>
    /// Needs setProfile first; without a profile image the photo keeps its current sprite.
    /// </summary>
    public void updatePhoto()
    {
        if (profile.image != null)
        {
            photo.sprite = Sprite.Create(profile.image, new Rect(0, 0, profile.image.width, profile.image.height), new Vector2(0.5f, 0.5f));
        }
    }

    public UserProfile getProfile()
    {
        return profile;
    }
}
