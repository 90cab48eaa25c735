/*
 * Shows a native alert by calling the static alert method of a Java class through
 * AndroidJavaClass, then disposes the handle.
 */
using UnityEngine;

public class Alert {
    public static void alert(string title, string message)
    {
        AndroidJavaClass alertDisplay = new AndroidJavaClass("net.prilenix.android.natlib.AlertDisplay");
        alertDisplay.CallStatic("alert", new object[]{title, message});
        alertDisplay.Dispose();
    }
}
