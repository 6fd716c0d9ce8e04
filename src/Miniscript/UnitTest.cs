using System.Collections.Generic;
using UnityEngine;

namespace Miniscript {
/// <summary>
/// Checks the interpreter's own pieces: short programs whose printed output is known.
/// </summary>
public static class UnitTest {
	static readonly string[,] cases = {
		{ "print 2 + 3 * 4", "14" },
		{ "print 7 % 3 == 1 and not 0", "1" },
		{ "x = [1,2]\nx.push 3\nprint x.len + x[-1]", "6" },
		{ "print \"abc\".upper + \"-\" + \"a,b,c\".split(\",\").join(\"\")", "ABC-abc" },
		{ "m = {\"a\": 1}\nm.b = 2\nprint m.a + m[\"b\"]", "3" },
		{ "f = function(a, b=2)\n  return a * b\nend function\nprint f(5)", "10" },
		{ "s = 0\nfor i in range(1, 4)\n  if i == 2 then continue\n  s = s + i\nend for\nprint s", "8" },
		{ "print [3,1,2].sort.join(\",\") + \" \" + round(3.14159, 2)", "1,2,3 3.14" },
		{ "A = {\"v\": 1}\nA.get = function()\n  return self.v\nend function\nb = new A\nb.v = 4\nprint b.get + (b isa A)", "5" },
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
		var interp = new Interpreter(source, (s, lineBreak) => lines.Add(s), (s, lineBreak) => lines.Add(s));
		interp.RunUntilDone(1);
		return string.Join("\n", lines);
	}
}
}
