using System;
using System.IO;
using UnityEngine;

/// <summary>What the tests share: booting the program on a /usr of their own, and reading back what a script prints.</summary>
static class Script {
	/// <summary>Boots, runs the lines, then prints expr's value and returns the row it printed.</summary>
	public static string Print(string expr, params string[] lines) {
		Player.Boot();
		foreach (var line in lines) Player.Run(line + "\n");
		Player.Run("r = " + expr + "\n");
		var rows = Player.Run("print r\n").Split('\n');
		return rows[Array.LastIndexOf(rows, "]print r") + 1];
	}

	/// <summary>Makes the temporary folder that the next boots use as /usr, and answers its path.</summary>
	public static string Usr(string name) {
		var usr = Path.Combine(Path.GetTempPath(), name + "-tests-usr");
		Directory.CreateDirectory(usr);
		PlayerPrefs.SetString("/usr path", usr);
		return usr;
	}
}
