/*
 * Defines the instruction format, the call frames that run it, and the machine that steps through
 * them. Each line applies an op to operands a and b (plus args for calls, list and map building,
 * and slices), stores into lhs, or jumps to a target index. A Context holds a code list, the next
 * line index, a variable map and lazily grown temps. The Machine keeps a stack of contexts with
 * the global context always at the bottom. Step runs one line, or one pass of an intrinsic, on the
 * top context. Calls push a context whose result is later stored into the caller's resultStorage
 * when Return pops it. Any exception escaping a step is turned into a MiniscriptException carrying
 * a source location.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Miniscript {

/// <summary>
/// Three-address code: the lines the parser makes, the contexts (call frames) they run in, and the
/// machine that steps through them.
/// </summary>
public static class TAC {

	/// <summary>One instruction: lhs = a op b (calls and list/map/slice building also take args).</summary>
	public class Line {
		/// <summary>
		/// Order matters: opSymbols is indexed by (int)op for Assign through Ge, and Arithmetic's
		/// `op &gt;= Lt` test relies on Lt, Le, Gt, Ge coming after the arithmetic ops.
		/// </summary>
		public enum Op {
			Assign, Implicit, Plus, Minus, Times, Divide, Mod, Pow, Eq, Ne, Lt, Le, Gt, Ge, IsA,
			Not, Neg, Truth, New, MakeList, MakeMap, Slice, BindFunc,
			Goto, GotoIfFalse, GotoIfTrue, Call, Return, ForNext }
		public Value lhs, a, b;
		public Op op;
		public Value[] args;
		public int target;		// jump target (line index)
		public SourceLoc location;
		public Line(Value lhs, Op op, Value a = null, Value b = null) { this.lhs = lhs; this.op = op; this.a = a; this.b = b; }
	}

	/// <summary>A call frame: code and position, local variables, temps, and where the result goes.</summary>
	public class Context {
		/// <summary>
		/// Held by reference, not copied, so lines appended to the list later become runnable in
		/// this context.
		/// </summary>
		public List<Line> code;
		/// <summary>
		/// Index of the next line to run. Step advances it before running a line, so jumps simply
		/// overwrite it.
		/// </summary>
		public int lineNum;
		public ValMap variables;
		/// <summary>
		/// Variables of the frame that bound this function through BindFunc. It is searched after
		/// locals.
		/// </summary>
		public ValMap outerVars;
		public ValMap superMap;
		public Context parent;
		public Machine vm;
		/// <summary>
		/// Operand in the caller where the result is stored. Null discards the result, because
		/// Store ignores a null lhs.
		/// </summary>
		public Value resultStorage;
		public Intrinsic intrinsic;
		public Intrinsic.Result partialResult;
		/// <summary>
		/// Created on the first SetTemp. A temp that was never set reads as null.
		/// </summary>
		List<Value> temps;
		static readonly List<Line> noCode = new List<Line>();

		/// <summary>
		/// Null when there is no machine, no interpreter reference, the reference has been
		/// collected, or its target is not an Interpreter.
		/// </summary>
		public Interpreter interpreter { get { return vm == null || vm.interpreter == null ? null : vm.interpreter.Target as Interpreter; } }

		public Context(List<Line> code) { this.code = code ?? noCode; variables = new ValMap(); }

		public bool done { get { return lineNum >= code.Count; } }

		public void Reset(bool clearVariables = true) {
			lineNum = 0;
			temps = null;
			partialResult = null;
			if (clearVariables) variables = new ValMap();
		}

		/// <summary>Forgets run code (REPL: the global context starts over with the next input).</summary>
		public void ClearCode() { code.Clear(); lineNum = 0; temps = null; }

		public Value GetTemp(int tempNum) { return temps != null && tempNum < temps.Count ? temps[tempNum] : null; }
		public void SetTemp(int tempNum, Value value) {
			if (temps == null) temps = new List<Value>();
			while (temps.Count <= tempNum) temps.Add(null);
			temps[tempNum] = value;
		}

		public void SetVar(string identifier, Value value) { variables.map[new ValString(identifier)] = value; }

		public Value GetVar(string identifier) { return GetVar(identifier, new ValString(identifier)); }

		/// <summary>Locals, then outer, then globals, then named intrinsics.</summary>
		public Value GetVar(string identifier, ValString key) {
			switch (identifier) {
			case "locals": return variables;
			case "globals": return vm.globalContext.variables;
			case "outer": return outerVars ?? vm.globalContext.variables;
			case "super": return superMap;
			}
			if (variables.map.TryGetValue(key, out Value v)) return v;
			if (outerVars != null && outerVars.map.TryGetValue(key, out v)) return v;
			if (vm != null && vm.globalContext.variables.map.TryGetValue(key, out v)) return v;
			var intrinsic = Intrinsic.GetByName(identifier);
			if (intrinsic != null) return intrinsic.GetFunc();
			throw new RuntimeException("Undefined Identifier: '" + identifier + "' is unknown in this context");
		}

		public Value GetLocal(string identifier, Value defaultValue = null) {
			return variables.map.TryGetValue(new ValString(identifier), out Value v) ? v : defaultValue;
		}
		public int GetLocalInt(string identifier, int defaultValue = 0) {
			// A missing variable and a variable holding null both give the default.
			var v = GetLocal(identifier);
			return v == null ? defaultValue : v.IntValue();
		}
		public float GetLocalFloat(string identifier, float defaultValue = 0) {
			var v = GetLocal(identifier);
			return v == null ? defaultValue : v.FloatValue();
		}
		public string GetLocalString(string identifier, string defaultValue = null) {
			var v = GetLocal(identifier);
			return v == null ? defaultValue : v.ToString();
		}

		public Value ValueInContext(Value value) { return value == null ? null : value.Val(this); }

		/// <summary>The container of an element reference, and the self for a method found in it (super keeps self).</summary>
		public Value ContainerOf(ValSeqElem e, out Value self) {
			if (e.sequence is ValVar v && v.identifier == "super") {
				self = GetLocal("self");
				return superMap;
			}
			self = e.sequence == null ? null : e.sequence.Val(this);
			return self;
		}

		/// <summary>Stores a value into a temp, variable or element.</summary>
		public void Store(Value lhs, Value value) {
			if (lhs is ValTemp t) SetTemp(t.tempNum, value);
			else if (lhs is ValVar v) variables.map[v.key] = value;
			else if (lhs is ValSeqElem e) {
				var container = ContainerOf(e, out Value _);
				var index = e.index.Val(this);
				if (container is ValMap m) {
					if (index == null) throw new KeyException("null");
					m.SetElem(index, value);
				} else if (container is ValList l) {
					l.values[Machine.Index(index, l.values.Count)] = value;
				} else throw new TypeException("can't set an element of " + Machine.TypeName(container));
			}
		}

		public SourceLoc GetSourceLoc() {
			if (intrinsic != null || code.Count == 0) return null;
			// lineNum - 1 is the line last started. The clamp makes a context that hasn't run yet
			// report its first line.
			return code[Math.Clamp(lineNum - 1, 0, code.Count - 1)].location;
		}
	}

	/// <summary>Runs code a step at a time on a stack of contexts.</summary>
	public class Machine {
		/// <summary>
		/// Updated only when Clock is called.
		/// </summary>
		public double runTime;		// seconds since the machine started
		public WeakReference interpreter;
		public TextOutputMethod standardOutput;
		/// <summary>
		/// Set by RunIntrinsic when an intrinsic is waiting. Step never clears it; Reset and Stop
		/// do.
		/// </summary>
		public bool yielding;		// set to end the current time slice
		/// <summary>
		/// The type maps are built on first use in TypeMap. versionMap isn't touched here.
		/// </summary>
		public ValMap listType, mapType, numberType, stringType, functionType, versionMap;
		public Context globalContext { get; private set; }

		/// <summary>
		/// Counts every context on the stack, the global one included.
		/// </summary>
		const int maxCallDepth = 5000;
		Stack<Context> stack = new Stack<Context>();
		static readonly ValString selfKey = new ValString("self"), keyKey = new ValString("key"), valueKey = new ValString("value");
		Stopwatch clock = Stopwatch.StartNew();

		public Machine(Context globalContext, TextOutputMethod standardOutput) {
			Intrinsics.InitIfNeeded();
			this.globalContext = globalContext;
			this.standardOutput = standardOutput;
			globalContext.vm = this;
			stack.Push(globalContext);
		}

		/// <summary>
		/// True once only the global context is left and it has run past its last line.
		/// </summary>
		public bool done { get { return stack.Count <= 1 && globalContext.done; } }

		/// <summary>Updates and returns runTime.</summary>
		public double Clock() { return runTime = clock.Elapsed.TotalSeconds; }

		/// <summary>Back to the start of the global code; global variables are kept.</summary>
		public void Reset() {
			while (stack.Count > 1) stack.Pop();
			globalContext.Reset(false);
			yielding = false;
		}

		/// <summary>Abandons everything still to run.</summary>
		public void Stop() {
			while (stack.Count > 1) stack.Pop();
			// Moving lineNum to the end makes done true without clearing code or variables.
			globalContext.lineNum = globalContext.code.Count;
			yielding = false;
		}

		/// <summary>The type map (list, string, map, function, number) whose methods a value finds through `.`.</summary>
		public ValMap TypeMap(Value v) {
			if (v is ValList) return listType ?? (listType = Intrinsics.ListType());
			if (v is ValString) return stringType ?? (stringType = Intrinsics.StringType());
			if (v is ValMap) return mapType ?? (mapType = Intrinsics.MapType());
			if (v is ValFunction) return functionType ?? (functionType = Intrinsics.FunctionType());
			if (v is ValNumber) return numberType ?? (numberType = Intrinsics.NumberType());
			return null;
		}

		/// <summary>Calls func on top of the stack; its result goes to resultStorage in the current context.</summary>
		public void ManuallyPushCall(ValFunction func, Value resultStorage = null, List<Value> arguments = null) {
			// The call gets no self and no super. Its result is stored in whatever context is on
			// top when it was pushed.
			PushCall(stack.Peek(), func, arguments ?? new List<Value>(), null, null, resultStorage);
		}

		/// <summary>Where each context on the stack is, innermost first (null for intrinsics).</summary>
		public List<SourceLoc> GetStack() {
			return stack.Select(c => c.GetSourceLoc()).ToList();
		}

		/// <summary>Runs one line (the caller keeps runTime current through Clock).</summary>
		public void Step() {
			// A waiting intrinsic is re-run with its partial result. A function context past its
			// last line returns null to its caller. Otherwise the next line runs. The global
			// context at its end does nothing.
			var context = stack.Peek();
			try {
				if (context.intrinsic != null) RunIntrinsic(context);
				else if (context.done) { if (stack.Count > 1) Return(context, null); }
				else DoLine(context, context.code[context.lineNum++]);
			} catch (Exception e) {
				// Exceptions that aren't Miniscript ones are wrapped as RuntimeException with the
				// same message. The location comes from the innermost context that has one.
				var err = e as MiniscriptException ?? new RuntimeException(e.Message);
				if (err.location == null) err.location = GetStack().FirstOrDefault(loc => loc != null);
				// The original exception is rethrown with `throw;` so its stack trace is kept.
				if (err == e) throw;
				throw err;
			}
		}

		void DoLine(Context c, Line line) {
			switch (line.op) {
			case Line.Op.Assign: c.Store(line.lhs, Val(line.a, c)); return;
			case Line.Op.Implicit: {
				var v = Val(line.a, c);
				var interp = c.interpreter;
				// Null values produce no implicit output.
				if (v != null && interp != null && interp.implicitOutput != null) interp.implicitOutput(v.ToString(this), true);
				return;
			}
			case Line.Op.Goto: c.lineNum = line.target; return;
			case Line.Op.GotoIfFalse: if (!Truth(Val(line.a, c))) c.lineNum = line.target; return;
			case Line.Op.GotoIfTrue: if (Truth(Val(line.a, c))) c.lineNum = line.target; return;
			case Line.Op.Call: DoCall(c, line); return;
			case Line.Op.Return:
				// A return in the global context ends the global code instead of popping the
				// frame.
				if (c != globalContext) Return(c, Val(line.a, c));
				else c.lineNum = c.code.Count;
				return;
			case Line.Op.ForNext: ForNext(c, line); return;
			// Each execution makes a new function value that captures the current frame's
			// variables, so functions created in different calls see different outer scopes.
			case Line.Op.BindFunc: c.Store(line.lhs, new ValFunction(((ValFunction)line.a).function, c.variables)); return;
			}
			// Arithmetic, comparison and building ops compute a value and store it into lhs.
			c.Store(line.lhs, Compute(line, c));
		}

		static Value Val(Value v, Context c) { return v == null ? null : v.Val(c); }
		/// <summary>
		/// Null is false; any other value decides its own truth.
		/// </summary>
		static bool Truth(Value v) { return v != null && v.BoolValue(); }

		/// <summary>
		/// For `x.m` or `x[k]`, the container becomes self. foundIn is the map where the method was
		/// found, and its __isa becomes super for the call. A non-function value with no arguments
		/// is simply stored, which is how Eval reads plain variables.
		/// </summary>
		void DoCall(Context c, Line line) {
			Value func, self = null;
			ValMap foundIn = null;
			if (line.a is ValSeqElem e) {
				var container = c.ContainerOf(e, out self);
				func = GetElem(container, e.index.Val(c), out foundIn);
			} else func = Val(line.a, c);
			if (func is ValFunction f) {
				var args = new List<Value>(line.args.Length);
				foreach (var arg in line.args) args.Add(Val(arg, c));
				ValMap super = null;
				if (foundIn != null) super = foundIn.map.TryGetValue(ValString.magicIsA, out Value s) ? s as ValMap : null;
				PushCall(c, f, args, self, super, line.lhs);
			} else {
				if (line.args.Length > 0) throw new TypeException("can't call " + TypeName(func) + " with arguments");
				c.Store(line.lhs, func);
			}
		}

		/// <summary>
		/// If self is given and the first parameter is named self, that parameter is filled from
		/// self rather than from args. For example, params (self, x, y=1) called as obj.f(5) give
		/// self=obj, x=5, y=1. Missing arguments take their defaults, and extra arguments throw.
		/// </summary>
		void PushCall(Context caller, ValFunction func, List<Value> args, Value self, ValMap super, Value resultStorage) {
			if (stack.Count >= maxCallDepth) throw new LimitExceededException("Stack Overflow: more than " + maxCallDepth + " calls deep");
			var fn = func.function;
			var c = new Context(fn.code) { vm = this, parent = caller, outerVars = func.outerVars, superMap = super,
				resultStorage = resultStorage, intrinsic = fn.intrinsic };
			var ps = fn.parameters;
			int first = 0;
			if (self != null) {
				c.variables.map[selfKey] = self;
				if (ps.Count > 0 && ps[0].name == "self") first = 1;
			}
			if (args.Count > ps.Count - first) throw new RuntimeException("Too Many Arguments (" + args.Count + " given, " + (ps.Count - first) + " allowed)");
			for (int i = first; i < ps.Count; i++) {
				c.variables.map[ps[i].key] = i - first < args.Count ? args[i - first] : ps[i].defaultValue;
			}
			stack.Push(c);
			// An intrinsic runs immediately, so one that finishes returns within the same step as
			// the call.
			if (c.intrinsic != null) RunIntrinsic(c);
		}

		/// <summary>Runs an intrinsic's code; an unfinished result keeps it on the stack for the next step.</summary>
		void RunIntrinsic(Context c) {
			// The intrinsic may itself push a call (or the machine may be stopped). In that case
			// it stays in place, with any unfinished result saved for when it is next on top.
			var r = c.intrinsic.code(c, c.partialResult);
			if (stack.Peek() != c) {
				if (r != null && !r.done) c.partialResult = r;	// it pushed a call (or the machine was stopped)
				return;
			}
			// A null result counts as finished with a null value.
			if (r == null || r.done) Return(c, r == null ? null : r.result);
			else {
				// An unfinished intrinsic stays on top with its partial result and ends the time
				// slice.
				c.partialResult = r;
				yielding = true;
			}
		}

		void Return(Context c, Value result) {
			// The result operand belongs to the caller, so it is stored through the context on top
			// after popping.
			stack.Pop();
			stack.Peek().Store(c.resultStorage, result);
		}

		void ForNext(Context c, Line line) {
			var seq = Val(line.a, c);
			// The index temp starts at -1, so the first ForNext yields element 0.
			int i = (int)((ValNumber)Val(line.b, c)).value + 1;
			if (seq is ValMap m) {	// (only at the start: the loop then runs over this list of {key, value} maps)
				// A map is turned into a list of {key, value} maps once, and that list replaces
				// the map in the sequence temp, so later iterations walk the list rather than the
				// live map.
				seq = new ValList(m.map.Select(kv => (Value)new ValMap { map = { [keyKey] = kv.Key, [valueKey] = kv.Value } }).ToList());
				c.Store(line.a, seq);
			}
			// The count is re-read on every iteration, so a list that grows during the loop is
			// walked to its new end. Strings yield one-character strings.
			int count = seq is ValList l ? l.values.Count : seq is ValString s ? s.value.Length : throw new TypeException("can't iterate over " + TypeName(seq));
			if (i >= count) { c.lineNum = line.target; return; }
			c.Store(line.b, new ValNumber(i));
			c.Store(line.lhs, seq is ValList list ? list.values[i] : new ValString(((ValString)seq).value.Substring(i, 1)));
		}

		//---- values

		public static string TypeName(Value v) {
			switch (v) {
			case null: return "null";
			case ValNumber _: return "number";
			case ValString _: return "string";
			case ValList _: return "list";
			case ValMap _: return "map";
			case ValFunction _: return "function";
			}
			return v.GetType().Name;
		}

		/// <summary>A list or string index, negative counting from the end.</summary>
		public static int Index(Value index, int count) {
			if (!(index is ValNumber)) throw new TypeException("index must be a number, not " + TypeName(index));
			int i = index.IntValue();
			if (i < 0) i += count;
			if (i < 0 || i >= count) throw new IndexException("Index Error (index " + index + " out of range)");
			return i;
		}

		/// <summary>container[key] or container.key: map entries through __isa, list/string indexes, then type methods.</summary>
		public Value GetElem(Value container, Value key, out ValMap foundIn) {
			foundIn = null;
			if (container is ValMap m) {
				if (key == null) throw new KeyException("null");
				var v = m.Lookup(key, out foundIn);
				if (foundIn != null) return v;
			} else if (key is ValNumber) {
				if (container is ValList l) return l.values[Index(key, l.values.Count)];
				if (container is ValString s) return new ValString(s.value.Substring(Index(key, s.value.Length), 1));
			}
			if (container == null) throw new RuntimeException("Null Reference: can't look up " + Value.CodeForm(key, this, 1) + " in null");
			if (key is ValString) {
				var typeMap = TypeMap(container);
				if (typeMap != null) {
					var v = typeMap.Lookup(key, out foundIn);
					if (foundIn != null) return v;
				}
			}
			throw new KeyException(key.ToString(this), TypeName(container));
		}

		static Value Slice(Value seq, Value from, Value to) {
			int count = seq is ValList l ? l.values.Count : seq is ValString s ? s.value.Length : throw new TypeException("can't slice " + TypeName(seq));
			// Negative bounds count from the end and are then clamped, with j never below i. For
			// example, "hello"[1:-1] gives i=1, j=4, "ell", and [3:1] gives an empty result rather
			// than an error.
			int i = from == null ? 0 : from.IntValue(), j = to == null ? count : to.IntValue();
			if (i < 0) i += count;
			if (j < 0) j += count;
			i = Math.Clamp(i, 0, count);
			j = Math.Clamp(j, i, count);
			if (seq is ValList list) return new ValList(list.values.GetRange(i, j - i));
			return new ValString(((ValString)seq).value.Substring(i, j - i));
		}

		Value Compute(Line line, Context c) {
			Value a = Val(line.a, c), b = Val(line.b, c);
			switch (line.op) {
			case Line.Op.Eq: return ValNumber.Truth(Value.Equal(a, b));
			case Line.Op.Ne: return ValNumber.Truth(!Value.Equal(a, b));
			// null isa null is true; null isa anything else is false.
			case Line.Op.IsA: return ValNumber.Truth(a == null ? b == null : a.IsA(b, this));
			case Line.Op.Not: return ValNumber.Truth(!Truth(a));
			case Line.Op.Truth: return ValNumber.Truth(Truth(a));
			case Line.Op.Neg:
				if (a is ValNumber n) return new ValNumber(-n.value);
				throw new TypeException("can't negate " + TypeName(a));
			case Line.Op.New:
				if (!(a is ValMap)) throw new TypeException("argument to 'new' must be a map, not " + TypeName(a));
				// The new object is a map whose only entry is __isa, set to the class map.
				return new ValMap { map = { [ValString.magicIsA] = a } };
			case Line.Op.MakeList: return new ValList(line.args.Select(v => Val(v, c)).ToList());
			case Line.Op.MakeMap: {
				var m = new ValMap();
				// Keys and values alternate in args, and a later duplicate key overwrites an
				// earlier one.
				for (int i = 0; i < line.args.Length; i += 2) {
					var key = Val(line.args[i], c);
					if (key == null) throw new KeyException("null");
					m.map[key] = Val(line.args[i + 1], c);
				}
				return m;
			}
			case Line.Op.Slice: return Slice(a, Val(line.args[0], c), Val(line.args[1], c));
			}
			return Arithmetic(line.op, a, b);
		}

		/// <summary>
		/// Indexed by (int)op. The entries line up with Assign through Ge, which covers every op
		/// Arithmetic receives.
		/// </summary>
		static readonly string[] opSymbols = { "", "", "+", "-", "*", "/", "%", "^", "==", "!=", "<", "<=", ">", ">=" };

		/// <summary>
		/// Compute passes only Plus through Ge here. Numbers use double arithmetic, so division by
		/// zero gives infinity or NaN rather than throwing.
		/// </summary>
		static Value Arithmetic(Line.Op op, Value a, Value b) {
			if (a is ValNumber na && b is ValNumber nb) {
				double x = na.value, y = nb.value;
				switch (op) {
				case Line.Op.Plus: return new ValNumber(x + y);
				case Line.Op.Minus: return new ValNumber(x - y);
				case Line.Op.Times: return new ValNumber(x * y);
				case Line.Op.Divide: return new ValNumber(x / y);
				case Line.Op.Mod: return new ValNumber(x % y);
				case Line.Op.Pow: return new ValNumber(Math.Pow(x, y));
				case Line.Op.Lt: return ValNumber.Truth(x < y);
				case Line.Op.Le: return ValNumber.Truth(x <= y);
				case Line.Op.Gt: return ValNumber.Truth(x > y);
				case Line.Op.Ge: return ValNumber.Truth(x >= y);
				}
			} else if (a is ValString sa && b is ValString sb && op >= Line.Op.Lt) {
				// Strings compare ordinally, character code by character code.
				int cmp = string.CompareOrdinal(sa.value, sb.value);
				return ValNumber.Truth(op == Line.Op.Lt ? cmp < 0 : op == Line.Op.Le ? cmp <= 0 : op == Line.Op.Gt ? cmp > 0 : cmp >= 0);
			} else if (op == Line.Op.Plus && (a is ValString || b is ValString)) {
				return new ValString((a == null ? "" : a.ToString()) + (b == null ? "" : b.ToString()));
			} else if (a is ValString s) {
				if (op == Line.Op.Minus && b is ValString suffix) {
					// Minus removes the suffix only if the string ends with it. Otherwise the
					// original string is returned unchanged.
					return s.value.EndsWith(suffix.value, StringComparison.Ordinal) ? new ValString(s.value.Substring(0, s.value.Length - suffix.value.Length)) : s;
				}
				if ((op == Line.Op.Times || op == Line.Op.Divide) && b is ValNumber n) {
					// Repeats the string, then adds a fraction of it. For example, "ab" * 2.5
					// gives "abab" plus (int)(2 * 0.5) = 1 char, "ababa". "abc" / 2 is times 0.5,
					// giving "a". A negative count gives "".
					double times = op == Line.Op.Times ? n.value : 1 / n.value;
					var repeated = new StringBuilder();
					for (int i = 0; i < (int)times; i++) repeated.Append(s.value);
					int extra = (int)(s.value.Length * (times - Math.Floor(times)));
					if (times > 0 && extra > 0) repeated.Append(s.value, 0, extra);
					return new ValString(repeated.ToString());
				}
			} else if (a is ValList la) {
				if (op == Line.Op.Plus && b is ValList lb) return new ValList(la.values.Concat(lb.values).ToList());
				if ((op == Line.Op.Times || op == Line.Op.Divide) && b is ValNumber n) {
					// Uses the same fractional rule as strings. For example, [1,2,3,4] * 1.5 gives
					// the list once plus its first 2 items.
					double times = op == Line.Op.Times ? n.value : 1 / n.value;
					var result = new List<Value>();
					for (int i = 0; i < (int)times; i++) result.AddRange(la.values);
					if (times > 0) result.AddRange(la.values.Take((int)(la.values.Count * (times - Math.Floor(times)))));
					return new ValList(result);
				}
			} else if (a is ValMap ma && b is ValMap mb && op == Line.Op.Plus) {
				var result = new ValMap();
				foreach (var kv in ma.map) result.map[kv.Key] = kv.Value;
				// The right map's entries are copied last, so on a duplicate key the right side
				// wins.
				foreach (var kv in mb.map) result.map[kv.Key] = kv.Value;
				return result;
			}
			// Any other pairing of types and op throws.
			throw new TypeException("can't do " + TypeName(a) + " " + opSymbols[(int)op] + " " + TypeName(b));
		}
	}
}

}
