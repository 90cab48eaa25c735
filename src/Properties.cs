/*
 * Parses key=value lines from a text resource or a string into a dictionary and answers lookups on
 * it.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class Properties {
	public IDictionary properties = new System.Collections.Specialized.ListDictionary();

	public bool loadFromResource(string resourcePath){
		var textAsset = Resources.Load(resourcePath) as TextAsset;

		if (textAsset == null) {
			return false;
		}

		// For \r\n the \r alternative matches first, leaving an empty piece between; it has no '='
		// and is skipped.
		var lines = Regex.Split(textAsset.text, "\n|\r|\r\n");

		properties.Clear();

		foreach(var line in lines) {
			if(line.Contains("=")){
				// Splitting at the first '=' only keeps later ones in the value: "a = b=c" gives
				// key "a" and value " b=c", untrimmed.
				var vk = line.Split(new char[] { '=' }, 2);
				// A repeated key makes Add throw, leaving the entries read so far in place.
				properties.Add(vk[0].Trim(), vk.Length > 1 ? vk[1] : null);
			}
		}
		return true;
	}

	public bool loadFromString(string data, string delimiter){
		if (data == null)
			return false;

		// delimiter is a regular expression, not a literal string.
		var lines = Regex.Split(data, delimiter);

		properties.Clear();
		
		foreach(var line in lines) {
			if(line.Contains("=")){
				var vk = line.Split(new char[] { '=' }, 2);
				properties.Add(vk[0].Trim(), vk.Length > 1 ? vk[1] : null);
			}
		}
		return true;
	}

	public string[] getKeys(){
		string[] keys = new string[properties.Count];
		properties.Keys.CopyTo(keys, 0);
		return keys;
	}

	public string[] getValues(){
		string[] values = new string[properties.Count];
		properties.Values.CopyTo(values, 0);
		return values;
	}

	public string getProperty(string key){
		if(properties.Contains(key)) {
			return (string) properties[key];
		}
		return null;
	}

	public bool hasProperty(string key){
		return properties.Contains(key);
	}
}
