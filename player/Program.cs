// The player: starts the game at Scenes/Logo and reads one command a line from standard input.
using System;
using UnityEngine;

static class Program {

	static void Main () {
		Commands.start ("Scenes/Logo");
		string line;
		while ((line = Console.ReadLine ()) != null && Commands.run (line)) {
		}
	}
}
