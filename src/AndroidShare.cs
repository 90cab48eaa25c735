/*
 * Passes text and a URL to the share method of a Java object that is created once, when the class
 * is first used.
 */
using UnityEngine;

public class AndroidShare {
    private static AndroidJavaObject sharing = new AndroidJavaObject("net.prilenix.android.natlib.Sharing");

    public static void share(string text, string url)
    {
       sharing.Call("share", new object[] { text, url });
    }
}
