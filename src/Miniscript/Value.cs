/*
 * Defines the script value model: numbers, strings, lists, maps and functions, plus operand kinds
 * (temps, variables, element references) that resolve to values through Val in a running context.
 * Equality answers 1 or 0 as a double. Hash is computed from parts that Equality also compares, so
 * ValueComparer can key map dictionaries by content. Maps inherit entries and type membership
 * through a chain of __isa links, and each walk along that chain stops after 256 steps. ToString
 * and CodeForm give the text forms: CodeForm quotes strings, and a depth count cuts off nested or
 * self-containing collections.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Miniscript {

/// <summary>
/// Base of every script value.  Script null is C# null; true and false are the numbers 1 and 0.
/// </summary>
public abstract class Value {
	/// <summary>The value this operand stands for in the given context (variables and temps look themselves up).</summary>
	public virtual Value Val(TAC.Context context) { return this; }

	/// <summary>
	/// Formats without a machine, so the overrides receive vm as null.
	/// </summary>
	public override string ToString() { return ToString(null); }
	public abstract string ToString(TAC.Machine vm);

	/// <summary>Form used inside lists and maps (strings quoted); depth guards against cycles.</summary>
	public virtual string CodeForm(TAC.Machine vm, int depth) { return ToString(vm); }

	/// <summary>
	/// The cast truncates toward zero, so 2.7 gives 2 and -2.7 gives -2. Values with no numeric
	/// meaning give 0 through the base DoubleValue.
	/// </summary>
	public virtual int IntValue() { return (int)DoubleValue(); }
	public virtual float FloatValue() { return (float)DoubleValue(); }
	public virtual double DoubleValue() { return 0; }
	/// <summary>
	/// Base truth is false. Numbers, strings, lists, maps and functions override it, while temps,
	/// variables and element references keep false.
	/// </summary>
	public virtual bool BoolValue() { return false; }
	public abstract int Hash();
	/// <summary>
	/// Answers 1 for equal and 0 for unequal instead of a bool; Equal below tests for exactly 1.
	/// </summary>
	public abstract double Equality(Value rhs);
	public virtual bool IsA(Value type, TAC.Machine vm) { return false; }

	public static string CodeForm(Value v, TAC.Machine vm, int depth) {
		return v == null ? "null" : v.CodeForm(vm, depth);
	}
	/// <summary>
	/// Two references to the same object, including two nulls, are equal. One null and one non-null
	/// are never equal.
	/// </summary>
	public static bool Equal(Value a, Value b) {
		if (ReferenceEquals(a, b)) return true;
		return a != null && b != null && a.Equality(b) == 1;
	}
}

/// <summary>Equality of map keys by Hash and Equality.</summary>
public class ValueComparer : IEqualityComparer<Value> {
	/// <summary>
	/// Shared comparer for every ValMap dictionary, so keys compare by content: two distinct
	/// ValString objects holding "x" find the same entry.
	/// </summary>
	public static readonly ValueComparer instance = new ValueComparer();
	public bool Equals(Value a, Value b) { return Value.Equal(a, b); }
	public int GetHashCode(Value v) { return v == null ? 0 : v.Hash(); }
}

public class ValNumber : Value {
	public double value;
	public ValNumber(double value) { this.value = value; }
	/// <summary>
	/// Shared instances, which Truth hands out instead of allocating a new number for each result.
	/// </summary>
	public static ValNumber zero { get; } = new ValNumber(0);
	public static ValNumber one { get; } = new ValNumber(1);
	public static ValNumber Truth(bool b) { return b ? one : zero; }

	public override string ToString(TAC.Machine vm) {
		// Whole numbers below 1e15 print with no decimals, e.g. 3.0 gives "3". The ternary turns
		// -0 into 0, so it prints "0" and not "-0".
		if (value % 1 == 0 && Math.Abs(value) < 1e15) return (value == 0 ? 0 : value).ToString("0", CultureInfo.InvariantCulture);
		// Other moderate magnitudes print at most six decimals with trailing zeros dropped: 0.5
		// gives "0.5" and 1.23456789 gives "1.234568".
		if (Math.Abs(value) >= 1e-6 && Math.Abs(value) < 1e15) return value.ToString("0.######", CultureInfo.InvariantCulture);
		// Very small or very large values use six significant digits, in exponent form for cases
		// like 1e20, which gives "1E+20".
		return value.ToString("G6", CultureInfo.InvariantCulture);
	}
	public override double DoubleValue() { return value; }
	public override bool BoolValue() { return value != 0; }
	/// <summary>
	/// Built from the same raw double that Equality compares, so equal numbers hash alike.
	/// </summary>
	public override int Hash() { return value.GetHashCode(); }
	public override double Equality(Value rhs) { return rhs is ValNumber n && n.value == value ? 1 : 0; }
	/// <summary>
	/// A number is only of the exact type map the machine reports for it; with no machine the
	/// answer is false.
	/// </summary>
	public override bool IsA(Value type, TAC.Machine vm) { return vm != null && ReferenceEquals(type, vm.TypeMap(this)); }
}

public class ValString : Value {
	public string value;
	/// <summary>
	/// A null string is stored as empty, so value is never null in the members below.
	/// </summary>
	public ValString(string value) { this.value = value ?? ""; }
	/// <summary>
	/// Key under which a map stores its parent; Lookup and IsA follow it.
	/// </summary>
	public static ValString magicIsA = new ValString("__isa");
	public static ValString empty { get; } = new ValString("");

	public override string ToString(TAC.Machine vm) { return value; }
	/// <summary>
	/// Embedded quotes are doubled, so a"b becomes "a""b" with the outer quotes added.
	/// </summary>
	public override string CodeForm(TAC.Machine vm, int depth) { return "\"" + value.Replace("\"", "\"\"") + "\""; }
	public override bool BoolValue() { return value.Length > 0; }
	public override int Hash() { return value.GetHashCode(); }
	public override double Equality(Value rhs) { return rhs is ValString s && s.value == value ? 1 : 0; }
	public override bool IsA(Value type, TAC.Machine vm) { return vm != null && ReferenceEquals(type, vm.TypeMap(this)); }
}

public class ValList : Value {
	public List<Value> values;
	public ValList(List<Value> values = null) { this.values = values ?? new List<Value>(); }

	public override string ToString(TAC.Machine vm) { return CodeForm(vm, 0); }
	public override string CodeForm(TAC.Machine vm, int depth) {
		// Nesting stops past depth 16, so a list that contains itself prints as finite text ending
		// in [...].
		if (depth > 16) return "[...]";
		return "[" + string.Join(", ", values.Select(v => CodeForm(v, vm, depth + 1))) + "]";
	}
	public override bool BoolValue() { return values.Count > 0; }
	/// <summary>
	/// Mixes the count with only the first eight element hashes. Lists that differ only later share
	/// a hash but still compare unequal in Equality.
	/// </summary>
	public override int Hash() {
		int h = values.Count;
		for (int i = 0; i < values.Count && i < 8; i++) h = h * 31 + (values[i] == null ? 0 : values[i].Hash());
		return h;
	}
	public override double Equality(Value rhs) {
		if (ReferenceEquals(rhs, this)) return 1;
		// Lengths are checked first, then the elements in pairs through Equal, which recurses into
		// nested lists and maps.
		if (!(rhs is ValList l) || l.values.Count != values.Count) return 0;
		for (int i = 0; i < values.Count; i++) if (!Equal(values[i], l.values[i])) return 0;
		return 1;
	}
	public override bool IsA(Value type, TAC.Machine vm) { return vm != null && ReferenceEquals(type, vm.TypeMap(this)); }
}

public class ValMap : Value {
	public Dictionary<Value, Value> map = new Dictionary<Value, Value>(ValueComparer.instance);
	/// <summary>Consulted by SetElem first; returning true means the assignment is done (or refused).</summary>
	public AssignOverrideFunc assignOverride;
	public delegate bool AssignOverrideFunc(Value key, Value value);

	public ValMap() { }

	/// <summary>Value for a string key, found through the __isa chain; sets store into this map itself.</summary>
	public Value this[string identifier] {
		// Reads follow the __isa chain. Writes store directly in this map and skip assignOverride,
		// unlike SetElem.
		get { return Lookup(new ValString(identifier)); }
		set { map[new ValString(identifier)] = value; }
	}
	/// <summary>
	/// Checks this map only, without following __isa, unlike the indexer's getter.
	/// </summary>
	public bool ContainsKey(string identifier) { return map.ContainsKey(new ValString(identifier)); }
	/// <summary>
	/// A null key answers false before it reaches the dictionary, which rejects null keys.
	/// </summary>
	public bool ContainsKey(Value key) { return key != null && map.ContainsKey(key); }

	public Value Lookup(Value key) { return Lookup(key, out ValMap _); }

	/// <summary>Looks the key up in this map, then along the __isa chain; valueFoundIn is null if not found.</summary>
	public Value Lookup(Value key, out ValMap valueFoundIn) {
		var m = this;
		// The 256-step cap ends a cyclic __isa chain with not-found instead of looping forever.
		// Example: if a map holding x: 1 has an __isa parent holding y: 2, y is found on the
		// second step, with valueFoundIn set to that parent.
		for (int depth = 0; m != null && depth < 256; depth++) {
			if (m.map.TryGetValue(key, out Value v)) { valueFoundIn = m; return v; }
			// A missing or non-map __isa ends the walk.
			m = m.map.TryGetValue(ValString.magicIsA, out Value p) ? p as ValMap : null;
		}
		valueFoundIn = null;
		return null;
	}

	public void SetElem(Value index, Value value) {
		// The override runs before the store; when it returns false, the value is still stored in
		// map.
		if (assignOverride != null && assignOverride(index, value)) return;
		map[index] = value;
	}

	public override string ToString(TAC.Machine vm) { return CodeForm(vm, 0); }
	public override string CodeForm(TAC.Machine vm, int depth) {
		// A map registered in Intrinsic.shortNames prints as that name instead of its contents,
		// and this check comes before the depth check.
		if (Intrinsic.shortNames.TryGetValue(this, out string name)) return name;
		if (depth > 16) return "{...}";
		return "{" + string.Join(", ", map.Select(kv => CodeForm(kv.Key, vm, depth + 1) + ": " + CodeForm(kv.Value, vm, depth + 1))) + "}";
	}
	public override bool BoolValue() { return map.Count > 0; }
	public override int Hash() {
		int h = map.Count;
		foreach (var k in map.Keys) h ^= k.Hash();	// any key order: equal maps hash alike
		return h;
	}
	public override double Equality(Value rhs) {
		if (ReferenceEquals(rhs, this)) return 1;
		// Counts must match first. Each key must then be found in rhs by content and hold an Equal
		// value, so key order does not matter.
		if (!(rhs is ValMap m) || m.map.Count != map.Count) return 0;
		foreach (var kv in map) {
			if (!m.map.TryGetValue(kv.Key, out Value v) || !Equal(kv.Value, v)) return 0;
		}
		return 1;
	}
	public override bool IsA(Value type, TAC.Machine vm) {
		if (type == null) return false;
		// Tests the machine's built-in type map first, then the __isa ancestors; the map itself is
		// never compared against type.
		if (vm != null && ReferenceEquals(type, vm.TypeMap(this))) return true;
		var p = map.TryGetValue(ValString.magicIsA, out Value v) ? v as ValMap : null;
		// Capped at 256 ancestors like Lookup, so an __isa cycle ends in false.
		for (int depth = 0; p != null && depth < 256; depth++) {
			if (ReferenceEquals(p, type)) return true;
			p = p.map.TryGetValue(ValString.magicIsA, out v) ? v as ValMap : null;
		}
		return false;
	}
}

/// <summary>A function: its parameters and code, or the intrinsic that runs it.</summary>
public class Function {
	public class Param {
		public string name;
		public Value defaultValue;
		public ValString key;
		/// <summary>
		/// The key is built once per parameter and holds the same name as a ValString.
		/// </summary>
		public Param(string name, Value defaultValue) { this.name = name; this.defaultValue = defaultValue; key = new ValString(name); }
	}
	public List<Param> parameters = new List<Param>();
	public List<TAC.Line> code;
	public Intrinsic intrinsic;

	public Function(List<TAC.Line> code) { this.code = code; }

	public override string ToString() {
		// Defaults are shown in code form at depth 1 without a machine, so a parameter s with
		// default "hi" prints as s="hi".
		return "FUNCTION(" + string.Join(", ", parameters.Select(p =>
			p.defaultValue == null ? p.name : p.name + "=" + p.defaultValue.CodeForm(null, 1))) + ")";
	}
}

public class ValFunction : Value {
	public Function function;
	/// <summary>Variables of the context where the function was made (its `outer`).</summary>
	public ValMap outerVars;
	public ValFunction(Function function) { this.function = function; }
	public ValFunction(Function function, ValMap outerVars) { this.function = function; this.outerVars = outerVars; }

	public override string ToString(TAC.Machine vm) { return function.ToString(); }
	public override bool BoolValue() { return true; }
	/// <summary>
	/// Identity hash of the Function object, matching Equality: two ValFunctions over one Function
	/// are equal even when their outerVars differ.
	/// </summary>
	public override int Hash() { return RuntimeHelpers.GetHashCode(function); }
	public override double Equality(Value rhs) { return rhs is ValFunction f && f.function == function ? 1 : 0; }
	public override bool IsA(Value type, TAC.Machine vm) { return vm != null && ReferenceEquals(type, vm.TypeMap(this)); }
}

/// <summary>A temporary slot of the running context.</summary>
public class ValTemp : Value {
	public int tempNum;
	public ValTemp(int tempNum) { this.tempNum = tempNum; }
	/// <summary>
	/// Resolves to the slot's current content in the context, not to the temp itself.
	/// </summary>
	public override Value Val(TAC.Context context) { return context.GetTemp(tempNum); }
	public override string ToString(TAC.Machine vm) { return "_" + tempNum; }
	public override int Hash() { return tempNum.GetHashCode(); }
	public override double Equality(Value rhs) { return rhs is ValTemp t && t.tempNum == tempNum ? 1 : 0; }
}

/// <summary>A variable reference.  noInvoke (from @) means: do not call it if it is a function.</summary>
public class ValVar : Value {
	public string identifier;
	public ValString key;
	public bool noInvoke;
	public ValVar(string identifier) { this.identifier = identifier; key = new ValString(identifier); }
	/// <summary>
	/// Looks the name up in the context, passing the key built in the constructor.
	/// </summary>
	public override Value Val(TAC.Context context) { return context.GetVar(identifier, key); }
	public override string ToString(TAC.Machine vm) { return (noInvoke ? "@" : "") + identifier; }
	public override int Hash() { return identifier.GetHashCode(); }
	public override double Equality(Value rhs) { return rhs is ValVar v && v.identifier == identifier ? 1 : 0; }
}

/// <summary>An element of a sequence or map: sequence[index] or sequence.index.</summary>
public class ValSeqElem : Value {
	public Value sequence, index;
	public bool noInvoke;
	public ValSeqElem(Value sequence, Value index) { this.sequence = sequence; this.index = index; }
	public override Value Val(TAC.Context context) {
		// ContainerOf resolves the sequence in the context and the index is evaluated, then
		// GetElem fetches the element. The map the element was found in is discarded.
		return context.vm.GetElem(context.ContainerOf(this, out Value _), index.Val(context), out ValMap _);
	}
	public override string ToString(TAC.Machine vm) { return (noInvoke ? "@" : "") + sequence.ToString(vm) + "[" + index.CodeForm(vm, 1) + "]"; }
	public override int Hash() { return sequence.Hash() ^ index.Hash(); }
	/// <summary>
	/// Both parts compare through Equal, so a null sequence or index matches only null.
	/// </summary>
	public override double Equality(Value rhs) { return rhs is ValSeqElem e && Equal(e.sequence, sequence) && Equal(e.index, index) ? 1 : 0; }
}

}
