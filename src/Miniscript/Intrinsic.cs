using System.Collections.Generic;

namespace Miniscript {

/// <summary>
/// A function written in C#.  Named ones are found by scripts by name (after locals, outer and globals);
/// anonymous ones (name "") are reached through GetFunc, e.g. as methods in a class map.
/// </summary>
public class Intrinsic {
	public string name;
	public IntrinsicCode code;
	/// <summary>Maps printed by a short name instead of their contents.</summary>
	public static Dictionary<Value, string> shortNames = new Dictionary<Value, string>(ReferenceEqualityComparer.Instance);

	static Dictionary<string, Intrinsic> byName = new Dictionary<string, Intrinsic>();
	Function function;
	ValFunction valFunction;

	public static Intrinsic Create(string name) {
		var result = new Intrinsic { name = name };
		result.function = new Function(null) { intrinsic = result };
		result.valFunction = new ValFunction(result.function);
		if (!string.IsNullOrEmpty(name)) byName[name] = result;
		return result;
	}

	public static Intrinsic GetByName(string name) {
		return byName.TryGetValue(name, out Intrinsic i) ? i : null;
	}

	public void AddParam(string name, Value defaultValue = null) { function.parameters.Add(new Function.Param(name, defaultValue)); }
	public void AddParam(string name, double defaultValue) { AddParam(name, new ValNumber(defaultValue)); }
	public void AddParam(string name, string defaultValue) { AddParam(name, defaultValue == null ? null : new ValString(defaultValue)); }

	public ValFunction GetFunc() { return valFunction; }

	/// <summary>
	/// What an intrinsic returns.  When done is false, the machine calls the intrinsic again on a later
	/// step with this as its partialResult (and ends the time slice meanwhile).
	/// </summary>
	public class Result {
		public Value result;
		public bool done;
		public Result(Value result, bool done = true) { this.result = result; this.done = done; }
		public Result(double resultNum) : this(new ValNumber(resultNum)) { }
		public Result(string resultStr) : this(resultStr == null ? null : new ValString(resultStr)) { }
		public static Result Null { get; } = new Result((Value)null);
		public static Result True { get; } = new Result(ValNumber.one);
		public static Result False { get; } = new Result(ValNumber.zero);
		public static Result Waiting { get; } = new Result((Value)null, false);
	}
}

}
