/*
 * Static helpers. They probe connectivity with a blocking request, convert between key=value;
 * strings and dictionaries, apply such values to PlayerPrefs, destroy a transform's children, and
 * turn millisecond timestamps into local times.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class Utils {

	/// <summary>
	/// Blocks the caller while it opens a fixed HTTP address. Any exception is logged and gives
	/// false, and both client and stream are disposed either way.
	/// </summary>
	public static bool checkForInternetConnection() {
		System.Net.WebClient client = null;
		System.IO.Stream stream = null;
		try
		{
			client = new System.Net.WebClient();
			stream = client.OpenRead("http://www.apple.com");
			return true;
		}
		catch(Exception ex)
		{
			Debug.Log(ex.Message);
			return false;
		}
		finally
		{
			if(client != null) client.Dispose();
			if(stream != null) stream.Dispose();
		}
	}
	
	/// <summary>
	/// Splits on ';' and then on '='. 'a=1;b' gives a→1 and b→null, and any text after a second '='
	/// is dropped. A trailing ';' adds an empty key, and a repeated key makes Dictionary.Add throw.
	/// </summary>
	public static Dictionary<string, string> parseParameters(string paramStr) {
		Dictionary<string, string> paramsDict = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(paramStr)) {
			return paramsDict;
		}
		char[] propLinesSeparators = new char[] {';'};
		char[] keyValueSeparators = new char[] {'='};

		string[] paramsArr = paramStr.Split(propLinesSeparators);
		foreach (string param in paramsArr) {
			string[] keyValueArr = param.Split(keyValueSeparators);
			if (keyValueArr.Length > 0) {
				paramsDict.Add(keyValueArr[0], (keyValueArr.Length > 1) ? keyValueArr[1] : null);
			}
		}
		return paramsDict;
	}

	public static Dictionary<string, string> parseParametersEscaped(string paramStr) {
		Dictionary<string, string> paramsDict = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(paramStr)) {
			return paramsDict;
		}
		char[] propLinesSeparators = new char[] {';'};
		char[] keyValueSeparators = new char[] {'='};
		
		string[] paramsArr = paramStr.Split(propLinesSeparators);
		foreach (string param in paramsArr) {
			string[] keyValueArr = param.Split(keyValueSeparators);
			if (keyValueArr.Length > 0) {
				string key = keyValueArr[0];
				string value = (keyValueArr.Length > 1) ? keyValueArr[1] : null;
				// Unescaping after the split lets keys and values carry '=' and ';'. For example,
				// k=a&equals&b gives k→a=b.
				key = (key != null) ? key.Replace("&equals&", "=").Replace("&semicolon&", ";") : key;
				value = (value != null) ? value.Replace("&equals&", "=").Replace("&semicolon&", ";") : value;
				paramsDict.Add(key, value);
			}
		}
		return paramsDict;
	}

	public static void clearTransform(Transform t) {

		// Destroy takes effect at the end of the frame, so childCount and the child indices stay
		// valid throughout this loop.
		for (int i=0; i< t.childCount; i++) {
			Transform curChild = t.GetChild(i);
			GameObject.Destroy(curChild.gameObject);
		}

	}
	
	public static void applyParam(string key, string value) {
		// A leading + adds to the stored value, and anything else replaces it: stored 5 with '+3'
		// gives 8, and with '-2' gives -2. A '.' switches to invariant-culture float parsing.
		bool relative = value.StartsWith("+");

		if (value.Contains(".")) {
			// изменение float
			float floatValue = PlayerPrefs.GetFloat(key, 0f);
			float floatDelta = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
			floatValue = (relative) ? floatValue + floatDelta : floatDelta;
			PlayerPrefs.SetFloat(key, floatValue);
		} else {
			// изменение int			
			int intValue = PlayerPrefs.GetInt(key, 0);
			int intDelta = int.Parse(value);
			intValue = (relative) ? intValue + intDelta : intDelta;
			PlayerPrefs.SetInt(key, intValue);		
		}
	}

	public static string extractParamValue(string paramStr, string paramName) {

		// The greedy leading .* makes the last name= occurrence win. paramName is inserted into
		// the pattern unescaped.
		string pattern = ".*" + paramName + "=([^;]+).*";
		if (System.Text.RegularExpressions.Regex.IsMatch(paramStr, pattern)) {
			return System.Text.RegularExpressions.Regex.Replace(paramStr, pattern, "$1");
		}
		return null;
	}

	public static DateTime dateFromJavaTimestamp(long timestamp) {
		DateTime newDate = new DateTime(1970, 01, 01, 0,0,0, 0, DateTimeKind.Utc);
		
		// Milliseconds are rounded to whole seconds half-to-even, so 2500 ms adds 2 s.
		newDate = newDate.AddSeconds(Math.Round(timestamp / 1000.0)).ToLocalTime();
		
		return newDate;
	}

	public static string paramsToStr(Dictionary<string, string> parameters) {

		string str = string.Empty;

		foreach (string key in parameters.Keys) {
			string nextParam = key + "=" + parameters[key] + ";";
			str += nextParam;
		}

		return str;
	}
}
