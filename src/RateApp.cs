/*
 * Opens app rating through a native Android object when a connection is available, otherwise shows
 * the no-internet popup. Separately it can build an iOS store URL by choosing a template by iOS
 * version and placing appId into its {0} slot.
 */
using System;
using UnityEngine;
using UnityEngine.iOS;


public class RateApp : MonoBehaviour {

	private const string RATE_URL_TEMPLATE_PRIOR_IOS7 = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&id={0}";
	private const string RATE_URL_TEMPLATE_IOS7 = "itms-apps://itunes.apple.com/app/id{0}";
	private const string RATE_URL_TEMPLATE_IOS8_PLUS = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id={0}&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software";
	
	public string appId;
	
	private const string UNIVERSAL_VERSION_REGEXP = ".+ (\\d+)\\..+";
	private const string IOS_VERSION_REGEXP = "(\\d+)\\..+";

	/// <summary>
	/// Returns -1, so getCurVersionURLTemplate takes its first branch.
	/// </summary>
	private int getIOSVersion(){
		return -1;
	}

	private string getCurVersionURLTemplate(){
		int iosVer = getIOSVersion();
		// Below 7 picks the first template, exactly 7 the second, anything higher the third; 9
		// gives the third.
		if (iosVer < 7) {
			return RATE_URL_TEMPLATE_PRIOR_IOS7;
		}
		if (iosVer == 7) {
			return RATE_URL_TEMPLATE_IOS7;
		} else {
			return RATE_URL_TEMPLATE_IOS8_PLUS;
		}
	}

	private string getRateURL(){
		return String.Format(getCurVersionURLTemplate(), appId);
	}

	public void onRateAppClick(){
		if (Utils.checkForInternetConnection () == true) {
			
			AndroidJavaObject obj = new AndroidJavaObject("net.prilenix.android.natlib.RateApp");
			obj.Call("rateApp");
		
		} else {
			NoInternetPopupController.display();
		}
	}

	
}
