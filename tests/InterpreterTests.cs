/*
 * Runs MiniScript source through Interpreter directly, without the player, and collects standard
 * output, implicit output and errors in two lists compared after each run. Make registers a
 * "print" intrinsic only when none exists, and it writes through the vm's standard output. The
 * tests cover a whole program, an intrinsic resuming over several runs, REPL continuation, error
 * messages with line numbers, and number and map key formatting.
 */
using System.Collections.Generic;
using Miniscript;
using Xunit;

public class InterpreterTests {
	/// <summary>
	/// xUnit makes a new instance for each test, so each test starts with empty lists.
	/// </summary>
	readonly List<string> output = new List<string>(), errors = new List<string>();

	Interpreter Make(string source = null) {
		var interp = new Interpreter(source, (s, lb) => output.Add(s), (s, lb) => errors.Add(s));
		// Values the REPL shows on its own get a leading "=", so they stand apart from printed
		// lines in the same list.
		interp.implicitOutput = (s, lb) => output.Add("=" + s);
		// Intrinsics are looked up by name across every interpreter, so only the first Make
		// registers print. A null s prints as the text "null".
		if (Intrinsic.GetByName("print") == null) {
			var f = Intrinsic.Create("print");
			f.AddParam("s", "");
			f.code = (context, partialResult) => {
				context.vm.standardOutput(context.GetLocal("s")?.ToString() ?? "null", true);
				return Intrinsic.Result.Null;
			};
		}
		return interp;
	}

	[Fact]
	public void ProgramRuns() {
		Make(@"
Shape = {""name"": ""shape""}
Shape.describe = function(prefix=""a "")
	return prefix + self.name + "" with "" + self.sides + "" sides""
end function
Square = new Shape
Square.sides = 4
Square.describe = function
	return super.describe(""the "") + ""!""
end function
sq = new Square; sq.name = ""box""
print sq.describe
print [sq isa Shape, Square isa sq, 3 isa Shape]
fib = function(n)
	if n < 2 then return n else return fib(n-1) + fib(n-2)
end function
print fib(15)
total = 0
for i in [1, 2, 3, 4, 5, 6, 7, 8, 9]
	if i % 2 == 0 then continue
	if i > 7 then break
	total += i
end for
n = 0
while true
	n += 1
	if n >= 5 then break
end while
print [total, n]
s = ""hello world""; l = [1, 2, 3, 4, 5]
print [s[:5], s[-5:], s[-1], l[1:3], l[-2:], s - ""world"", ""ab"" * 2, l[1:-1] + [9]]
counter = {""count"": 0}
counter.bump = function(by=1)
	self.count += by
	return self.count
end function
counter.bump; counter.bump 5
f = @counter.bump
print [counter.count, @f == @counter.bump, {""a"": 1, ""b"": [2]}, 1 < 2 < 3, 3 > 2 > 1]
if 1 and not 0 then print ""one-line""
x = null
print [x == null, x or 0, 7 / 2, 2 ^ 10, -2 ^ 2, 1e20]
").RunUntilDone();
		// Worked values: fib(15) is 610, and the loop adds 1+3+5+7 to give 16 before 9 breaks it.
		// -2 ^ 2 giving -4 shows the power binds before the minus.
		Assert.Empty(errors);
		Assert.Equal(new[] {
			"the box with 4 sides!",
			"[1, 0, 0]",
			"610",
			"[16, 5]",
			"[\"hello\", \"world\", \"d\", [2, 3], [4, 5], \"hello \", \"abab\", [2, 3, 4, 9]]",
			"[6, 1, {\"a\": 1, \"b\": [2]}, 1, 1]",
			"one-line",
			"[1, 0, 3.5, 1024, -4, 1E+20]" }, output);
	}

	[Fact]
	public void UnfinishedResultResumesAcrossSlices() {
		var calls = new List<string>();
		var f = Intrinsic.Create("countTo");
		f.AddParam("n", 3);
		f.code = (context, partialResult) => {
			// The first call gets no partial result and starts k at 0, and each later call gets
			// the previous k plus 1. While k is below n the result is marked unfinished, so with n
			// 2 the calls are 0, 1 and 2, and 2 returns 20. Each RunUntilDone makes one of these
			// calls.
			int k = partialResult == null ? 0 : partialResult.result.IntValue() + 1;
			calls.Add(k.ToString());
			if (k < context.GetLocalInt("n")) return new Intrinsic.Result(new ValNumber(k), false);
			return new Intrinsic.Result(k * 10);
		};
		var interp = Make("print countTo(2)");
		interp.RunUntilDone();
		Assert.True(interp.Running());
		Assert.Equal(new[] { "0" }, calls);
		interp.RunUntilDone();
		interp.RunUntilDone();
		Assert.False(interp.Running());
		Assert.Equal(new[] { "0", "1", "2" }, calls);
		Assert.Equal(new[] { "20" }, output);
	}

	[Fact]
	public void ReplWaitsForBlockEnd() {
		var interp = Make();
		// An open for block or an open bracket leaves NeedMoreInput true until it is closed. sum
		// becomes 6, so "sum * 2" shows "=12".
		interp.REPL("sum = 0");
		interp.REPL("for i in [1, 2, 3]");
		Assert.True(interp.NeedMoreInput());
		interp.REPL("sum += i");
		Assert.True(interp.NeedMoreInput());
		interp.REPL("end for");
		Assert.False(interp.NeedMoreInput());
		interp.REPL("sum * 2");
		interp.REPL("x = [1,");
		Assert.True(interp.NeedMoreInput());
		interp.REPL("2]; x");
		Assert.Equal(new[] { "=12", "=[1, 2]" }, output);
		Assert.Empty(errors);
	}

	[Fact]
	public void ErrorsGiveMessageAndLine() {
		var interp = Make("print 1\nf = function(m)\n\treturn m.missing\nend function\nf {}\nprint 2");
		interp.RunUntilDone();
		Assert.Equal(new[] { "1" }, output);
		Assert.Equal(new[] { "Runtime Error: Key Not Found: 'missing' not found in map [line 3]" }, errors);
		Assert.False(interp.Running());

		interp.REPL("foo");
		Assert.Equal("Runtime Error: Undefined Identifier: 'foo' is unknown in this context [line 1]", errors[1]);

		Make("x = 1\nif x then\nx = (2 +\n").Compile();
		Assert.Equal("Compiler Error: got end of input where an expression is required [line 4]", errors[2]);
		Make("print [1,2][5]\n").RunUntilDone();
		Assert.Equal("Runtime Error: Index Error (index 5 out of range) [line 1]", errors[3]);
	}

	[Fact]
	public void NumbersPrintAsHeldAndMapKeysInAnyOrder() {
		// -0 and 0 * -1 print as 0, 1/3 prints with six digits, and 0.1+0.2 prints as 0.3. A map
		// used as a key finds the same entry whatever order its keys were written in.
		Make("print [-0, 0 * -1, 123456.7, 99999.99, 1/3, 0.1+0.2, 1e20, 1e-7]\nk = {}\nk[{\"a\": 1, \"b\": 2}] = 5\nprint k[{\"b\": 2, \"a\": 1}]").RunUntilDone();
		Assert.Empty(errors);
		Assert.Equal(new[] { "[0, 0, 123456.7, 99999.99, 0.333333, 0.3, 1E+20, 1E-07]", "5" }, output);
	}
}
