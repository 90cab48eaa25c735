// Stand-in for the native side of the plugins: the one managed handler that every function of
// native/plugin.c (built into lib__Internal.so) forwards to.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine {

	internal static class NativePlugin {
		[UnmanagedFunctionPointer (CallingConvention.Cdecl)]
		delegate void Handler (IntPtr function, IntPtr a, IntPtr b, IntPtr c, IntPtr d);

		[DllImport ("__Internal")]
		static extern void set_handler (Handler handler);

		static Handler handler;

		internal static void init () {
			handler = handle;
			set_handler (handler);
		}

		static void handle (IntPtr function, IntPtr a, IntPtr b, IntPtr c, IntPtr d) {
			string[] args = { Marshal.PtrToStringUTF8 (a), Marshal.PtrToStringUTF8 (b), Marshal.PtrToStringUTF8 (c), Marshal.PtrToStringUTF8 (d) };
			switch (Marshal.PtrToStringUTF8 (function)) {
			case "vkAuth":
				Runtime.unitySendMessage (args [2], args [3], "userId=" + VkApi.userId + ";token=" + VkApi.login ());
				break;
			case "vkLogout":
				VkApi.logout ();
				break;
			case "_TAG_ShareImage":
				Runtime.screen.WriteLine ("[share sheet] " + args [1].Replace ("\n", " ") + " | " + args [0]);
				break;
			case "_TAG_ShareText":
				Runtime.screen.WriteLine ("[share sheet] " + args [0].Replace ("\n", " "));
				break;
			case "showLeaderboard":
				Players.print ();
				break;
			case "checkPhoto":
				Player p = Players.byId (args [0]);
				if (p != null && p.icon != null) {
					Runtime.unitySendMessage ("LeaderBoard", "onPhotoExists", p.id);
				}
				break;
			case "getPlayersCount":
				Runtime.unitySendMessage ("LeaderBoard", "onPlayersCountGot", string.Empty + Players.ranked.Count);
				break;
			}
		}
	}
}
