using System.Text;

namespace Miniscript {

/// <summary>Checks the interpreter's own pieces on small programs and logs what fails.</summary>
public static class UnitTest {
	static readonly string[,] cases = {
		{ "x = 3; y = x * 2 + 1; _out y", "7" },
		{ "_out [1, \"a\", [2]] + [3]", "[1, \"a\", [2], 3]" },
		{ "_out {\"a\": 1}", "{\"a\": 1}" },
		{ "s = \"hello\"; _out s[1:3] + s[-1] + (s - \"llo\")", "elohe" },
		{ "f = function(n); if n < 2 then return 1; return n * f(n-1); end function; _out f(5)", "120" },
		{ "A = {\"v\": 1}; A.get = function; return self.v; end function; b = new A; b.v = 2; _out b.get; _out b isa A", "2 1" },
		{ "t = 0; for i in [1,2,3,4]; if i == 3 then continue; t += i; end for; _out t", "7" },
		{ "_out 1 < 2 < 3 and not 3 < 2", "1" },
	};

	public static void Run() {
		var sb = new StringBuilder();
		var outFn = Intrinsic.Create("");
		outFn.AddParam("x");
		outFn.code = (context, partialResult) => {
			if (sb.Length > 0) sb.Append(' ');
			sb.Append(context.GetLocal("x"));
			return Intrinsic.Result.Null;
		};
		for (int i = 0; i < cases.GetLength(0); i++) {
			sb.Clear();
			var interp = new Interpreter(cases[i, 0], (s, lb) => { }, (s, lb) => sb.Append(s));
			interp.Compile();
			interp.SetGlobalValue("_out", outFn.GetFunc());
			interp.RunUntilDone(1, false);
			if (sb.ToString() != cases[i, 1]) UnityEngine.Debug.LogError("UnitTest failed: " + cases[i, 0] + "\n  got: " + sb + "\n  expected: " + cases[i, 1]);
		}
	}
}

}
