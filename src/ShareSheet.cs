/*
 * Declares native functions, linked into the app binary, that share an image with text or text
 * alone.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class ShareSheet {

	[DllImport("__Internal")]
	public static extern void _TAG_ShareImage(string iosPath, string message);

	[DllImport("__Internal")]
	public static extern void _TAG_ShareText(string message);

}
