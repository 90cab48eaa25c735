/* Stand-in for the game's native plugins (DllImport "__Internal"): the VK login, the iOS share
 * sheet and the Game Center page functions. Each forwards its call to one managed handler. */
#include <stddef.h>

typedef void (*handler_t) (const char *function, const char *a, const char *b, const char *c, const char *d);

static handler_t handler;

void set_handler (handler_t h) {
	handler = h;
}

static void forward (const char *function, const char *a, const char *b, const char *c, const char *d) {
	if (handler != NULL) {
		handler (function, a, b, c, d);
	}
}

void vkAuth (const char *appId, const char *scope, const char *listenerObject, const char *listenerMethod) {
	forward ("vkAuth", appId, scope, listenerObject, listenerMethod);
}

void vkLogout (void) {
	forward ("vkLogout", NULL, NULL, NULL, NULL);
}

void _TAG_ShareImage (const char *iosPath, const char *message) {
	forward ("_TAG_ShareImage", iosPath, message, NULL, NULL);
}

void _TAG_ShareText (const char *message) {
	forward ("_TAG_ShareText", message, NULL, NULL, NULL);
}

void showLeaderboard (int show, const char *leaderboardId) {
	forward ("showLeaderboard", show ? "1" : "0", leaderboardId, NULL, NULL);
}

void checkPhoto (const char *uid) {
	forward ("checkPhoto", uid, NULL, NULL, NULL);
}

void getPlayersCount (void) {
	forward ("getPlayersCount", NULL, NULL, NULL, NULL);
}
