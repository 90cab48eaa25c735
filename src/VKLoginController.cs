/*
 * Binds the native VK sign-in and sign-out functions linked into the app. Sign-in is told which
 * object and method should receive its reply.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class VKLoginController {

	[DllImport("__Internal")]
	public static extern void vkAuth(string appId, string scope, string listenerObject, string listenerMethod);

	[DllImport("__Internal")]
	public static extern void vkLogout();
	
}
