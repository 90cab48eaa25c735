/*
 * Loads key/value localization from a Resources language file into a static Properties shared by
 * all callers. It then replaces %key% placeholders in the listed Text or MultiLayerText objects,
 * and Start applies the saved language, defaulting to RU.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class LanguageManager : MonoBehaviour {
	public static string SELECTED_LANGUAGE_PROP = "net.prilenix.totemos.localization.selected";
	private static string FALLBACK_LOCALE = "EN";
	public static string LOCALIZED_FIELD_PATTERN = "%(.+)%";
	private static Regex LOCALIZED_FIELD_REGEXP = new Regex(LOCALIZED_FIELD_PATTERN);
	private static Properties localization = new Properties ();
	public GameObject[] autoLocalize;
	void Start () {
		string language = PlayerPrefs.GetString (LanguageManager.SELECTED_LANGUAGE_PROP, "RU");
		this.setLocale (language);
		this.localizeScene ();
	}

	public void setLocale(string locale) {
		localization = new Properties ();
		Debug.Log ("SETTING LOCALE: " + locale);
		// If the requested language fails to load, EN is loaded instead, but the requested locale
		// is still saved.
		if (!localization.loadFromResource ("Languages/" + locale)) {
			Debug.Log("FALLBACK: " + localization.loadFromResource ("Languages/" + FALLBACK_LOCALE));
		}
		PlayerPrefs.SetString (LanguageManager.SELECTED_LANGUAGE_PROP, locale);
	}

	public static string getLocalizedStringByKey(string key) {
		// A missing key returns the key itself, so untranslated labels show their key.
		return localization.hasProperty (key) ? localization.getProperty (key) : key;
	}

	public static string getLocalizedStringByValue(string value) {
		// Replace substitutes only the matched part, e.g. "%title%" gives key "title" but "Score:
		// %score%" gives key "Score: score"; the greedy .+ spans from the first to the last %.
		string key = (LanguageManager.LOCALIZED_FIELD_REGEXP.IsMatch (value))
				? LOCALIZED_FIELD_REGEXP.Replace(value, "$1") : null;
		return (key != null) ? LanguageManager.getLocalizedStringByKey (key) : value;
	}

	public void localizeScene() {
		foreach (GameObject o in this.autoLocalize) {
			MultiLayerText mtext = o.GetComponent<MultiLayerText> ();
			Text text = o.GetComponent<Text> ();
			// MultiLayerText takes precedence over Text, and objects with neither give an empty
			// string and are skipped.
			string value = (mtext != null) ? mtext.text : ((text != null) ? text.text : string.Empty);
			if (LOCALIZED_FIELD_REGEXP.IsMatch (value)) {
				string localizedValue = LanguageManager.getLocalizedStringByValue (value);
				if (mtext != null) {
					mtext.setText (localizedValue);
				} else if (text != null) {
					text.text = localizedValue;
				}

			}
		}
	}
}
