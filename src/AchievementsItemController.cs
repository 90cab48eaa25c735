/*
 * Fills one achievement list item with its name, description, bonus and the stored date text,
 * taking the three captions from LanguageManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsItemController : MonoBehaviour {

	public Image image;
	public Text dateCaption;
	public Text dateText;
	public Text nameText;
	public Text descriptionCaption;
	public Text descriptionText;
	public Text bonusText;
	public Text bonusCaption;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void init(Achievement achievement) {
		nameText.text = achievement.achievementName;
		descriptionCaption.text = LanguageManager.getLocalizedStringByKey("ACHIEVEMENT");
		// The fixed run of leading spaces sets where the text starts, and changing its length
		// moves the text.
		descriptionText.text = "                           " + achievement.description;
		bonusText.text = "           " + achievement.bonus;
		bonusCaption.text = LanguageManager.getLocalizedStringByKey("BONUS");
		dateCaption.text = LanguageManager.getLocalizedStringByKey("GOT");
		// Shows the stored "dd.MM.yyyy HH:mm" string unchanged, or an empty string if the
		// achievement has no date.
		dateText.text = PlayerPrefs.GetString(achievement.achievementId + ".date", string.Empty);
	}
}
