/*
 * Runs each script in a table through its own new Interpreter and compares everything it printed
 * with the expected text, logging a Unity error for each mismatch. Errors are collected with
 * normal output, so a failing script shows its error message in the "got" text.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Miniscript {
/// <summary>
/// Checks the interpreter's own pieces: short programs whose printed output is known.
/// </summary>
public static class UnitTest {
	/// <summary>
	/// Each row pairs a script with its exact expected output, lines joined by "\n".
	/// </summary>
	static readonly string[,] cases = {
		{ "x = 3; y = x * 2 + 1; print y; print 7 % 3 == 1 and not 0", "7\n1" },
		{ "print [1, \"a\", [2]] + [3]; print {\"a\": 1}", "[1, \"a\", [2], 3]\n{\"a\": 1}" },
		{ "s = \"hello\"; print s[1:3] + s[-1] + (s - \"llo\")", "elohe" },
		{ "x = [1,2]\nx.push 3\nprint x.len + x[-1]", "6" },
		{ "print \"abc\".upper + \"-\" + \"a,b,c\".split(\",\").join(\"\")", "ABC-abc" },
		{ "f = function(n); if n < 2 then return 1; return n * f(n-1); end function; print f(5)", "120" },
		{ "A = {\"v\": 1}; A.get = function; return self.v; end function; b = new A; b.v = 2; print b.get; print b isa A", "2\n1" },
		{ "t = 0; for i in range(1, 4); if i == 3 then continue; t += i; end for; print t", "7" },
		{ "print 1 < 2 < 3 and not 3 < 2; print [3,1,2].sort.join(\",\") + \" \" + round(3.14159, 2)", "1\n1,2,3 3.14" },
	};

	public static void Run() {
		for (int i = 0; i < cases.GetLength(0); i++) {
			string got = Output(cases[i, 0]);
			if (got != cases[i, 1]) Debug.LogError("UnitTest failed: " + cases[i, 0] + "\n  expected: " + cases[i, 1] + "\n  got: " + got);
		}
	}

	// Runs source to its end and returns what it printed (and any error), one line each.
	static string Output(string source) {
		var lines = new List<string>();
		// Both outputs ignore lineBreak, so every output call becomes its own line.
		var interp = new Interpreter(source, (s, lineBreak) => lines.Add(s), (s, lineBreak) => lines.Add(s));
		// Stops only at the program's end or after one second; yields don't end it early.
		interp.RunUntilDone(1, false);
		return string.Join("\n", lines);
	}
}
}
