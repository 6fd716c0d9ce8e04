using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Random = System.Random;


namespace Miniscript {
public delegate Intrinsic.Result IntrinsicCode(TAC.Context context, Intrinsic.Result partialResult);

public delegate void TextOutputMethod(string output, bool addLineBreak);

/// <summary>
/// These static fields are shared process-wide; unset strings stay null and version stays zero.
/// </summary>
public static class HostInfo {
	public static string name;
	public static string info;
	public static double version;
}

/// <summary>
/// The standard intrinsic functions of the language.
/// </summary>
public static class Intrinsics {
	static bool initialized;
	static Random random = new Random();

	// Registers every standard intrinsic (Intrinsic.Create) once; the interpreter calls it.
	public static void InitIfNeeded() {
		if (initialized) return;
		initialized = true;
		Intrinsic f;

		// print(s, delimiter): writes s, then the delimiter (default: the output's own line break).
		f = Intrinsic.Create("print");
		f.AddParam("s", ValString.empty);
		f.AddParam("delimiter");
		f.code = (context, partialResult) => {
			Value s = context.GetLocal("s"), delim = context.GetLocal("delimiter");
			string text = s == null ? "null" : s.ToString(context.vm);
			if (delim == null) context.vm.standardOutput(text, true);
			else context.vm.standardOutput(text + delim.ToString(context.vm), false);
			return Intrinsic.Result.Null;
		};

		// len(self): the number of elements, characters or entries.
		f = Intrinsic.Create("len");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self");
			if (self is ValList l) return new Intrinsic.Result(l.values.Count);
			if (self is ValString s) return new Intrinsic.Result(s.value.Length);
			if (self is ValMap m) return new Intrinsic.Result(m.map.Count);
			return Intrinsic.Result.Null;
		};

		// str(x): the string form of any value; null gives "".
		f = Intrinsic.Create("str");
		f.AddParam("x", ValString.empty);
		f.code = (context, partialResult) => {
			Value x = context.GetLocal("x");
			return new Intrinsic.Result(x == null ? "" : x.ToString(context.vm));
		};

		// val(self): the number a string spells (0 if none); numbers pass through.
		f = Intrinsic.Create("val");
		f.AddParam("self", 0);
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self");
			if (!(self is ValString s)) return new Intrinsic.Result(self);
			double d;
			double.TryParse(s.value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d);
			return new Intrinsic.Result(d);
		};

		// range(from, to, step): the list from..to inclusive; step defaults to 1 or -1.
		f = Intrinsic.Create("range");
		f.AddParam("from", 0);
		f.AddParam("to", 0);
		f.AddParam("step");
		f.code = (context, partialResult) => {
			double from = context.GetLocal("from").DoubleValue(), to = context.GetLocal("to").DoubleValue();
			Value stepVal = context.GetLocal("step");
			double step = stepVal != null ? stepVal.DoubleValue() : (to >= from ? 1 : -1);
			if (step == 0) throw new RuntimeException("range() error (step==0)");
			var list = new List<Value>();
			int count = (int)Math.Floor((to - from) / step) + 1;
			for (int i = 0; i < count; i++) list.Add(new ValNumber(from + i * step));
			return new Intrinsic.Result(new ValList(list));
		};

		// push(self, value): appends to a list, or sets map[value] = 1; returns self.
		f = Intrinsic.Create("push");
		f.AddParam("self");
		f.AddParam("value");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self"), value = context.GetLocal("value");
			if (self is ValList l) l.values.Add(value);
			else if (self is ValMap m) m.SetElem(value, ValNumber.one);
			return new Intrinsic.Result(self);
		};

		// pop(self): removes and returns a list's last element, or a map's first key.
		f = Intrinsic.Create("pop");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self");
			if (self is ValList l && l.values.Count > 0) {
				Value v = l.values[l.values.Count - 1];
				l.values.RemoveAt(l.values.Count - 1);
				return new Intrinsic.Result(v);
			}
			return PullKey(self as ValMap);
		};

		// pull(self): removes and returns a list's first element, or a map's first key.
		f = Intrinsic.Create("pull");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self");
			if (self is ValList l && l.values.Count > 0) {
				Value v = l.values[0];
				l.values.RemoveAt(0);
				return new Intrinsic.Result(v);
			}
			return PullKey(self as ValMap);
		};

		// insert(self, index, value): into a list (in place) or a string (a new one); negative
		// indexes count from the end.
		f = Intrinsic.Create("insert");
		f.AddParam("self");
		f.AddParam("index");
		f.AddParam("value");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self"), value = context.GetLocal("value");
			int index = context.GetLocalInt("index");
			if (self is ValList l) {
				if (index < 0) index += l.values.Count + 1;
				if (index < 0 || index > l.values.Count) throw new IndexException("insert: index out of range");
				l.values.Insert(index, value);
				return new Intrinsic.Result(self);
			}
			if (self is ValString s) {
				if (index < 0) index += s.value.Length + 1;
				if (index < 0 || index > s.value.Length) throw new IndexException("insert: index out of range");
				return new Intrinsic.Result(s.value.Insert(index, value == null ? "" : value.ToString(context.vm)));
			}
			throw new TypeException("insert called on invalid type");
		};

		// remove(self, k): a list's element at index k, a map's key k (1 if it was there), or
		// a string without the first k in it.
		f = Intrinsic.Create("remove");
		f.AddParam("self");
		f.AddParam("k");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self"), k = context.GetLocal("k");
			if (self is ValMap m) return m.map.Remove(k) ? Intrinsic.Result.True : Intrinsic.Result.False;
			if (self is ValList l) {
				int i = Index(k.IntValue(), l.values.Count);
				if (i < 0 || i >= l.values.Count) throw new IndexException("remove: index out of range");
				l.values.RemoveAt(i);
				return Intrinsic.Result.Null;
			}
			if (self is ValString s) {
				int i = s.value.IndexOf(k.ToString(context.vm), StringComparison.Ordinal);
				return i < 0 ? new Intrinsic.Result(self) : new Intrinsic.Result(s.value.Remove(i, k.ToString(context.vm).Length));
			}
			throw new TypeException("remove called on invalid type");
		};

		// indexOf(self, value, after): the first index (or map key) of value past `after`, else null.
		f = Intrinsic.Create("indexOf");
		f.AddParam("self");
		f.AddParam("value");
		f.AddParam("after");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self"), value = context.GetLocal("value"), after = context.GetLocal("after");
			if (self is ValList l) {
				int start = after == null ? 0 : Index(after.IntValue(), l.values.Count) + 1;
				for (int i = Math.Max(start, 0); i < l.values.Count; i++) {
					if (Same(l.values[i], value)) return new Intrinsic.Result(i);
				}
			} else if (self is ValString s && value != null) {
				int start = after == null ? 0 : Index(after.IntValue(), s.value.Length) + 1;
				if (start > s.value.Length) return Intrinsic.Result.Null;
				int i = s.value.IndexOf(value.ToString(context.vm), Math.Max(start, 0), StringComparison.Ordinal);
				if (i >= 0) return new Intrinsic.Result(i);
			} else if (self is ValMap m) {
				bool past = after == null;
				foreach (var kv in m.map) {
					if (past && Same(kv.Value, value)) return new Intrinsic.Result(kv.Key);
					if (!past && Same(kv.Key, after)) past = true;
				}
			}
			return Intrinsic.Result.Null;
		};

		// hasIndex(self, index): whether index is a valid list/string index or a map key.
		f = Intrinsic.Create("hasIndex");
		f.AddParam("self");
		f.AddParam("index");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self"), index = context.GetLocal("index");
			if (self is ValMap m) return index != null && m.map.ContainsKey(index) ? Intrinsic.Result.True : Intrinsic.Result.False;
			int count = self is ValList l ? l.values.Count : self is ValString s ? s.value.Length : 0;
			if (!(index is ValNumber n) || n.value != Math.Floor(n.value)) return Intrinsic.Result.False;
			return n.value >= -count && n.value < count ? Intrinsic.Result.True : Intrinsic.Result.False;
		};

		// indexes(self): a map's keys, or 0 to len-1 for a list or string.
		f = Intrinsic.Create("indexes");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self");
			if (self is ValMap m) return new Intrinsic.Result(new ValList(m.map.Keys.ToList()));
			int count = self is ValList l ? l.values.Count : self is ValString s ? s.value.Length : 0;
			return new Intrinsic.Result(new ValList(Enumerable.Range(0, count).Select(i => (Value)new ValNumber(i)).ToList()));
		};

		// values(self): a map's values, or a string's characters; a list is its own values.
		f = Intrinsic.Create("values");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self");
			if (self is ValMap m) return new Intrinsic.Result(new ValList(m.map.Values.ToList()));
			if (self is ValString s) return new Intrinsic.Result(new ValList(s.value.Select(c => (Value)new ValString(c.ToString())).ToList()));
			return new Intrinsic.Result(self);
		};

		// join(self, delimiter): a list's elements as one string.
		f = Intrinsic.Create("join");
		f.AddParam("self");
		f.AddParam("delimiter", " ");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self");
			if (!(self is ValList l)) return new Intrinsic.Result(self);
			string delim = context.GetLocalString("delimiter", "");
			return new Intrinsic.Result(string.Join(delim, l.values.Select(v => v == null ? "" : v.ToString(context.vm))));
		};

		// split(self, delimiter, maxCount): a string's parts; an empty delimiter gives characters.
		f = Intrinsic.Create("split");
		f.AddParam("self");
		f.AddParam("delimiter", " ");
		f.AddParam("maxCount", -1);
		f.code = (context, partialResult) => {
			string s = context.GetLocalString("self", ""), delim = context.GetLocalString("delimiter", "");
			int maxCount = context.GetLocalInt("maxCount", -1);
			IEnumerable<string> parts = delim == "" ? s.Select((c, i) => i == maxCount - 1 ? s.Substring(i) : c.ToString()).Take(maxCount > 0 ? maxCount : s.Length)
				: maxCount > 0 ? s.Split(delim, maxCount) : s.Split(delim);
			return new Intrinsic.Result(new ValList(parts.Select(p => (Value)new ValString(p)).ToList()));
		};

		// upper(self), lower(self): a string in upper or lower case; other values pass through.
		f = Intrinsic.Create("upper");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self");
			return self is ValString s ? new Intrinsic.Result(s.value.ToUpperInvariant()) : new Intrinsic.Result(self);
		};
		f = Intrinsic.Create("lower");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self");
			return self is ValString s ? new Intrinsic.Result(s.value.ToLowerInvariant()) : new Intrinsic.Result(self);
		};

		// replace(self, oldval, newval, maxCount): in place for lists and map values; a new string
		// for strings.
		f = Intrinsic.Create("replace");
		f.AddParam("self");
		f.AddParam("oldval");
		f.AddParam("newval");
		f.AddParam("maxCount");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self"), oldval = context.GetLocal("oldval"), newval = context.GetLocal("newval");
			Value maxVal = context.GetLocal("maxCount");
			int max = maxVal == null ? -1 : maxVal.IntValue(), n = 0;
			if (self is ValList l) {
				for (int i = 0; i < l.values.Count && n != max; i++) {
					if (Same(l.values[i], oldval)) { l.values[i] = newval; n++; }
				}
			} else if (self is ValMap m) {
				foreach (var key in m.map.Keys.ToList()) {
					if (n != max && Same(m.map[key], oldval)) { m.map[key] = newval; n++; }
				}
			} else if (self is ValString s) {
				string o = oldval == null ? "" : oldval.ToString(context.vm), nw = newval == null ? "" : newval.ToString(context.vm);
				if (o == "") throw new RuntimeException("replace: oldval argument is empty");
				var sb = new StringBuilder();
				int pos = 0, i;
				while (n != max && (i = s.value.IndexOf(o, pos, StringComparison.Ordinal)) >= 0) {
					sb.Append(s.value, pos, i - pos).Append(nw);
					pos = i + o.Length;
					n++;
				}
				return new Intrinsic.Result(sb.Append(s.value.Substring(pos)).ToString());
			}
			return new Intrinsic.Result(self);
		};

		// slice(seq, from, to): a part of a list or string, as seq[from:to] gives.
		f = Intrinsic.Create("slice");
		f.AddParam("seq");
		f.AddParam("from", 0);
		f.AddParam("to");
		f.code = (context, partialResult) => {
			Value seq = context.GetLocal("seq"), toVal = context.GetLocal("to");
			int count = seq is ValList l ? l.values.Count : seq is ValString s ? s.value.Length : 0;
			int from = Math.Clamp(Index(context.GetLocalInt("from"), count), 0, count);
			int to = toVal == null ? count : Math.Clamp(Index(toVal.IntValue(), count), 0, count);
			if (to < from) to = from;
			if (seq is ValList list) return new Intrinsic.Result(new ValList(list.values.GetRange(from, to - from)));
			if (seq is ValString str) return new Intrinsic.Result(str.value.Substring(from, to - from));
			return Intrinsic.Result.Null;
		};

		// sort(self, byKey, ascending): sorts a list in place (stably); byKey sorts maps or lists
		// by that key or index of each element.
		f = Intrinsic.Create("sort");
		f.AddParam("self");
		f.AddParam("byKey");
		f.AddParam("ascending", 1);
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self"), byKey = context.GetLocal("byKey");
			if (!(self is ValList l)) return new Intrinsic.Result(self);
			Func<Value, Value> key = v => byKey == null ? v : Element(v, byKey);
			var comparer = Comparer<Value>.Create(Compare);
			var sorted = context.GetLocalInt("ascending", 1) != 0 ? l.values.OrderBy(key, comparer).ToList()
				: l.values.OrderByDescending(key, comparer).ToList();
			l.values.Clear();
			l.values.AddRange(sorted);
			return new Intrinsic.Result(self);
		};

		// shuffle(self): a list's elements, or a map's values, in random order (in place).
		f = Intrinsic.Create("shuffle");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self");
			if (self is ValList l) Shuffle(l.values);
			else if (self is ValMap m) {
				var keys = m.map.Keys.ToList();
				var vals = m.map.Values.ToList();
				Shuffle(vals);
				for (int i = 0; i < keys.Count; i++) m.map[keys[i]] = vals[i];
			}
			return Intrinsic.Result.Null;
		};

		// sum(self): the total of a list's elements or a map's values.
		f = Intrinsic.Create("sum");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			Value self = context.GetLocal("self");
			IEnumerable<Value> vals = self is ValList l ? l.values : self is ValMap m ? m.map.Values : Enumerable.Empty<Value>();
			return new Intrinsic.Result(vals.Sum(v => v == null ? 0 : v.DoubleValue()));
		};

		// The one-argument number functions.
		var math = new Dictionary<string, Func<double, double>> {
			{"abs", Math.Abs}, {"floor", Math.Floor}, {"ceil", Math.Ceiling}, {"sign", x => Math.Sign(x)},
			{"sqrt", Math.Sqrt}, {"sin", Math.Sin}, {"cos", Math.Cos}, {"tan", Math.Tan},
			{"asin", Math.Asin}, {"acos", Math.Acos}
		};
		foreach (var kv in math) {
			var fn = kv.Value;
			f = Intrinsic.Create(kv.Key);
			f.AddParam("x", 0);
			f.code = (context, partialResult) => new Intrinsic.Result(fn(context.GetLocal("x").DoubleValue()));
		}

		// atan(y, x): the angle of the point (x, y).
		f = Intrinsic.Create("atan");
		f.AddParam("y", 0);
		f.AddParam("x", 1);
		f.code = (context, partialResult) =>
			new Intrinsic.Result(Math.Atan2(context.GetLocal("y").DoubleValue(), context.GetLocal("x").DoubleValue()));

		// log(x, base): the logarithm of x, base 10 unless given.
		f = Intrinsic.Create("log");
		f.AddParam("x", 0);
		f.AddParam("base", 10);
		f.code = (context, partialResult) => {
			double x = context.GetLocal("x").DoubleValue(), b = context.GetLocal("base").DoubleValue();
			return new Intrinsic.Result(b == 10 ? Math.Log10(x) : Math.Log(x) / Math.Log(b));
		};

		// round(x, decimalPlaces): halves round away from zero; negative places round to tens etc.
		f = Intrinsic.Create("round");
		f.AddParam("x", 0);
		f.AddParam("decimalPlaces", 0);
		f.code = (context, partialResult) => {
			double x = context.GetLocal("x").DoubleValue(), scale = Math.Pow(10, context.GetLocalInt("decimalPlaces"));
			return new Intrinsic.Result(Math.Round(x * scale, MidpointRounding.AwayFromZero) / scale);
		};

		// pi
		Intrinsic.Create("pi").code = (context, partialResult) => new Intrinsic.Result(Math.PI);

		// rnd(seed): a random number from 0 up to 1; a seed restarts the sequence.
		f = Intrinsic.Create("rnd");
		f.AddParam("seed");
		f.code = (context, partialResult) => {
			Value seed = context.GetLocal("seed");
			if (seed != null) random = new Random(seed.IntValue());
			return new Intrinsic.Result(random.NextDouble());
		};

		// char(codePoint): the one-character string of that code point.
		f = Intrinsic.Create("char");
		f.AddParam("codePoint", 65);
		f.code = (context, partialResult) => new Intrinsic.Result(char.ConvertFromUtf32(context.GetLocalInt("codePoint")));

		// code(self): the code point of a string's first character.
		f = Intrinsic.Create("code");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			string s = context.GetLocalString("self", "");
			return s == "" ? Intrinsic.Result.Null : new Intrinsic.Result(char.ConvertToUtf32(s, 0));
		};

		// hash(obj): the value's hash number.
		f = Intrinsic.Create("hash");
		f.AddParam("obj");
		f.code = (context, partialResult) => {
			Value obj = context.GetLocal("obj");
			return new Intrinsic.Result(obj == null ? 0 : obj.Hash());
		};

		// time: seconds since the machine started.
		Intrinsic.Create("time").code = (context, partialResult) => new Intrinsic.Result(context.vm.runTime);

		// wait(seconds): not done until the machine's clock reaches the end time kept in the
		// partial result, so the host's frames go on meanwhile.
		f = Intrinsic.Create("wait");
		f.AddParam("seconds", 1);
		f.code = (context, partialResult) => {
			if (partialResult == null) {
				double end = context.vm.runTime + context.GetLocal("seconds").DoubleValue();
				return new Intrinsic.Result(new ValNumber(end), false);
			}
			return context.vm.runTime >= partialResult.result.DoubleValue() ? Intrinsic.Result.Null : partialResult;
		};

		// yield: ends this time slice.
		Intrinsic.Create("yield").code = (context, partialResult) => {
			context.vm.yielding = true;
			return Intrinsic.Result.Null;
		};

		// version: the host's version map.
		Intrinsic.Create("version").code = (context, partialResult) => new Intrinsic.Result(context.vm.versionMap);

		// stackTrace: the call stack, innermost first.
		Intrinsic.Create("stackTrace").code = (context, partialResult) => new Intrinsic.Result(StackList(context.vm));

		// refEquals(a, b): whether a and b are the same object (numbers and strings: the same value).
		f = Intrinsic.Create("refEquals");
		f.AddParam("a");
		f.AddParam("b");
		f.code = (context, partialResult) => {
			Value a = context.GetLocal("a"), b = context.GetLocal("b");
			bool same = ReferenceEquals(a, b) || ((a is ValNumber || a is ValString) && a.GetType() == b?.GetType() && a.Equality(b) == 1);
			return same ? Intrinsic.Result.True : Intrinsic.Result.False;
		};

		// bitAnd, bitOr, bitXor(i, j): on the numbers' whole parts.
		var bits = new Dictionary<string, Func<long, long, long>> {
			{"bitAnd", (i, j) => i & j}, {"bitOr", (i, j) => i | j}, {"bitXor", (i, j) => i ^ j}
		};
		foreach (var kv in bits) {
			var fn = kv.Value;
			f = Intrinsic.Create(kv.Key);
			f.AddParam("i", 0);
			f.AddParam("j", 0);
			f.code = (context, partialResult) =>
				new Intrinsic.Result(fn((long)context.GetLocal("i").DoubleValue(), (long)context.GetLocal("j").DoubleValue()));
		}

		// list, map, number, string, funcRef: the maps of each type's methods, which scripts
		// may extend.
		Intrinsic.Create("list").code = (context, partialResult) =>
			new Intrinsic.Result(context.vm.listType ?? (context.vm.listType = ListType()));
		Intrinsic.Create("map").code = (context, partialResult) =>
			new Intrinsic.Result(context.vm.mapType ?? (context.vm.mapType = MapType()));
		Intrinsic.Create("number").code = (context, partialResult) =>
			new Intrinsic.Result(context.vm.numberType ?? (context.vm.numberType = NumberType()));
		Intrinsic.Create("string").code = (context, partialResult) =>
			new Intrinsic.Result(context.vm.stringType ?? (context.vm.stringType = StringType()));
		Intrinsic.Create("funcRef").code = (context, partialResult) =>
			new Intrinsic.Result(context.vm.functionType ?? (context.vm.functionType = FunctionType()));
	}

	// Fresh maps of the methods that values of each type find through `.` (e.g. [1,2].len).
	public static ValMap ListType() {
		return TypeMap("len", "push", "pop", "pull", "insert", "remove", "indexOf", "hasIndex", "indexes",
			"values", "join", "replace", "sort", "shuffle", "sum");
	}
	public static ValMap MapType() {
		return TypeMap("len", "push", "pop", "pull", "remove", "indexOf", "hasIndex", "indexes", "values",
			"replace", "shuffle", "sum");
	}
	public static ValMap NumberType() { return new ValMap(); }
	public static ValMap StringType() {
		return TypeMap("len", "val", "insert", "remove", "indexOf", "hasIndex", "indexes", "values",
			"split", "upper", "lower", "replace", "code");
	}
	public static ValMap FunctionType() { return new ValMap(); }

	/// <summary>
	/// The call stack as a list of strings, innermost first: "line 3" or "myfile.ms line 3".
	/// </summary>
	public static ValList StackList(TAC.Machine vm) {
		var list = new ValList();
		if (vm == null) return list;
		foreach (var loc in vm.GetStack()) {
			if (loc == null) continue;
			string s = (loc.context != null ? loc.context + " " : "") + "line " + loc.lineNum;
			list.values.Add(new ValString(s));
		}
		return list;
	}

	// A map of the named standard intrinsics.
	static ValMap TypeMap(params string[] names) {
		InitIfNeeded();
		var map = new ValMap();
		foreach (var name in names) map[name] = Intrinsic.GetByName(name).GetFunc();
		return map;
	}

	// Removes and returns the map's first key (null for no map or an empty one).
	static Intrinsic.Result PullKey(ValMap map) {
		if (map == null || map.map.Count == 0) return Intrinsic.Result.Null;
		Value key = map.map.Keys.First();
		map.map.Remove(key);
		return new Intrinsic.Result(key);
	}

	// The element of a map (by key) or list (by index) that sort's byKey names, else null.
	static Value Element(Value v, Value key) {
		if (v is ValMap m) return m.map.TryGetValue(key, out Value found) ? found : null;
		if (!(v is ValList l) || !(key is ValNumber n)) return null;
		int i = Index((int)n.value, l.values.Count);
		return i >= 0 && i < l.values.Count ? l.values[i] : null;
	}

	// A negative index counts from the end.
	static int Index(int i, int count) { return i < 0 ? i + count : i; }

	// Equal values (null equals only null).
	static bool Same(Value a, Value b) {
		return a == null ? b == null : b != null && a.Equality(b) == 1;
	}

	// Sort order: null, then numbers, then strings (ordinal), then other values.
	static int Compare(Value a, Value b) {
		if (a is ValNumber x && b is ValNumber y) return x.value.CompareTo(y.value);
		if (a is ValString s && b is ValString t) return string.CompareOrdinal(s.value, t.value);
		return Rank(a).CompareTo(Rank(b));
	}
	static int Rank(Value v) { return v == null ? 0 : v is ValNumber ? 1 : v is ValString ? 2 : 3; }

	static void Shuffle(List<Value> list) {
		for (int i = list.Count - 1; i > 0; i--) {
			int j = random.Next(i + 1);
			(list[i], list[j]) = (list[j], list[i]);
		}
	}
}

}	// end namespace Miniscript
