/*
 * Runs MiniScript source directly in an Interpreter and collects every output call as one list
 * entry, with errors marked "ERR ". Comparing the list checks standard functions, time slicing
 * through yield and wait, the built-in unit tests, the version map after a shell reset, and split
 * with an empty delimiter.
 */
using System.Collections.Generic;
using Miniscript;
using Xunit;

public class StdlibTests {
	// Runs source through the interpreter (up to timeLimit seconds); returns it and what it printed.
	static Interpreter Run(string source, List<string> lines, double timeLimit = 5) {
		// Both callbacks ignore lineBreak, so each output call adds exactly one entry. The "ERR "
		// prefix makes any error fail an equality check.
		var interp = new Interpreter(source, (s, lineBreak) => lines.Add(s), (s, lineBreak) => lines.Add("ERR " + s));
		// This may return while the program is still running, after a yield or once timeLimit runs
		// out.
		interp.RunUntilDone(timeLimit);
		return interp;
	}

	[Fact]
	public void ProgramUsingStandardFunctionsPrintsExpectedLines() {
		string src = @"
print len([1,2,3]) + len(""abcd"") + len({""a"":1})
print str(42) + str(null) + ""x"" + val(""3.5"") + val(""zz"")
print range(1,5,2).join("","") + "" "" + range(3).join
l = [1,2]
l.push 3
print l.pop + l.pull * 10 + l.len * 100
l = [1,3]
l.insert 1, 2
l.remove 0
print l.join("""") + ""hello"".insert(0, ""> "") + ""a.b"".remove(""."")
print [l.indexOf(3), ""abcabc"".indexOf(""c"", 2), {""a"":5}.indexOf(5), l.indexOf(7)]
print [l.hasIndex(-2), l.hasIndex(2), {""k"":0}.hasIndex(""k""), ""ab"".hasIndex(1.5)]
print {""x"":7}.indexes + ""ab"".indexes + {""x"":7}.values + ""ab"".values
print ""a b  c"".split + ""a-b-c"".split(""-"", 2) + ""ab"".split("""")
print ""Hi"".upper + ""Hi"".lower + ""a.b.a"".replace(""a"", ""x"") + ""aaa"".replace(""a"", ""b"", 2)
print [1,2,1].replace(1, 9) + slice([1,2,3,4], 1, -1) + [slice(""hello"", -3)]
d = [{""n"":2, ""s"":""b""}, {""n"":1, ""s"":""a""}]
d.sort ""n""
print d[0].s + [3,1,2].sort(null, 0).join + [[2,""x""],[1,""y""]].sort(0)[0][1]
s = [1,2,3,4]
s.shuffle
print s.sum + s.sort.join
print [abs(-2), floor(2.7), ceil(2.1), round(2.5), round(1234.5, -2), round(-2.567, 1), sign(-3), sqrt(16)]
print [sin(0), cos(0), tan(0), asin(1)*2 == pi, acos(1), atan(1,1)*4 == pi, log(1000), log(8, 2)]
x = rnd
print [rnd(5) == rnd(5), x >= 0 and x < 1, char(65) + code(""B""), hash(""a"") == hash(""a""), time >= 0]
print [bitAnd(12, 10), bitOr(12, 10), bitXor(12, 10), refEquals(l, l), refEquals([1], [1])]
list.second = function()
	return self[1]
end function
print [5,6].second + ""abc"".len + string.hasIndex(""upper"") + map.hasIndex(""len"") + number.len + funcRef.len
yield
f = function()
	return stackTrace
end function
print f
print ""end""
";
		var lines = new List<string>();
		var interp = Run(src, lines);
		// The first slice stopped at yield, so a second call runs the rest.
		Assert.True(interp.Running());	// yield ended the slice
		interp.RunUntilDone(5);
		var expected = new[] {
			"8",
			"42x3.50",
			"1,3,5 3 2 1 0",
			"113",
			"23> helloab",
			"[1, 5, \"a\", null]",
			"[1, 0, 1, 0]",
			"[\"x\", 0, 1, 7, \"a\", \"b\"]",
			"[\"a\", \"b\", \"\", \"c\", \"a\", \"b-c\", \"a\", \"b\"]",
			"HIhix.b.xbba",
			"[9, 2, 9, 2, 3, \"llo\"]",
			"a3 2 1y",
			"101 2 3 4",
			"[2, 2, 3, 3, 1200, -2.6, -1, 4]",
			"[0, 1, 0, 1, 0, 1, 3, 3]",
			"[1, 1, \"A66\", 1, 1]",
			"[8, 14, 6, 1, 0]",
			"11",
			"[\"line 35\", \"line 37\"]",
			"end",
		};
		Assert.Equal(string.Join("\n", expected), string.Join("\n", lines));
	}

	[Fact]
	public void WaitReturnsControlUntilItsTimeIsUp() {
		var lines = new List<string>();
		// The 0.05-second slice is shorter than the wait, so the call returns with the program
		// running and nothing printed.
		var interp = Run("wait 0.3\nprint \"done\"", lines, 0.05);
		Assert.True(interp.Running());
		Assert.Empty(lines);
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (interp.Running() && clock.Elapsed.TotalSeconds < 3) interp.RunUntilDone(0.05);
		Assert.Equal(new[] { "done" }, lines);
		Assert.InRange(clock.Elapsed.TotalSeconds, 0.15, 3);
	}

	[Fact]
	public void UnitTestRunLogsNoFailure() {
		var err = new System.IO.StringWriter();
		var old = System.Console.Error;
		// Failures in the built-in unit tests are written to Console.Error, which is captured here
		// and restored in finally even if Run throws.
		System.Console.SetError(err);
		try { UnitTest.Run(); } finally { System.Console.SetError(old); }
		Assert.Equal("", err.ToString());
	}

	[Fact]
	public void VersionAfterShellResetHoldsHostInfo() {
		Player.Boot();
		// Sends control-C so the version map is read from the interpreter the shell rebuilt.
		Player.Run("\x03");	// control-C: Shell resets the interpreter
		var lines = Player.Run("v = version\nprint v.hostName + \"|\" + v.host + \"|\" + v.miniscript\nprint v.hostInfo\nprint v.buildDate\n").Split('\n');
		// The version is formatted with the invariant culture so its decimal point matches the
		// script's printed number.
		Assert.Contains(HostInfo.name + "|" + HostInfo.version.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|1.0", lines);
		Assert.Contains(HostInfo.info, lines);
		Assert.Contains(Shell.instance.buildDate, lines);
	}

	[Fact]
	public void SplitKeepsMaxCountWithEmptyDelimiter() {
		var lines = new List<string>();
		// With an empty delimiter and a max count of 2, the split yields the first character and
		// then the rest.
		Run("print \"abcd\".split(\"\", 2)\nprint \"abc\".split(\"\")", lines);
		Assert.Equal(new[] { "[\"a\", \"bcd\"]", "[\"a\", \"b\", \"c\"]" }, lines);
	}
}
