/*
 * Compiles source into TAC lines, appending them to a code list (the top-level list, or the body
 * of the function literal being parsed). Parse lexes the whole text, then alternates Statement and
 * EndOfStatement. Expressions return operands, and Eval turns unevaluated references into Call
 * lines. Forward jumps are emitted with no target and patched to the current code length once the
 * destination is known. Temp numbers restart at the function state's floor for each statement. If
 * parsing fails, every line added by that Parse call is removed. In REPL mode, an error reached at
 * end of input is kept as pending text and joined to the next input.
 */
using System.Collections.Generic;
using static Miniscript.TAC.Line;

namespace Miniscript {

/// <summary>
/// Compiles source to TAC lines.  Expressions leave their value in an operand: a constant, a temp, or
/// an unevaluated reference (ValVar, ValSeqElem) that is called if it holds a function when its value
/// is needed.  In REPL mode, source that ends inside a block or expression is kept until more arrives.
/// </summary>
public class Parser {
	/// <summary>
	/// Source name passed to the lexer and stored in every SourceLoc.
	/// </summary>
	public string errorContext;

	/// <summary>
	/// Shared by reference with CreateVM's global context, so lines appended by later Parse calls
	/// are seen by that machine.
	/// </summary>
	List<TAC.Line> code;	// top-level code
	string pending;		// REPL source waiting for the rest of its block
	bool needMore;

	/// <summary>
	/// `top` is where `continue` and the loop's closing Goto jump to (the condition or ForNext
	/// line). `breaks` collects Gotos that are patched to just past the loop.
	/// </summary>
	class Loop { public int top; public List<TAC.Line> breaks = new List<TAC.Line>(); }
	/// <summary>
	/// Per-function compile state. `temps` is the next temp number to hand out, and `floor` is the
	/// lowest number a statement may reuse.
	/// </summary>
	class FnState {
		public List<TAC.Line> code;
		public int temps, floor;
		public List<Loop> loops = new List<Loop>();
	}
	List<Token> toks;
	/// <summary>
	/// `depth` counts open blocks. Only statements at depth 0 echo their value in REPL mode.
	/// </summary>
	int pos, depth;
	bool replMode;
	FnState cur;
	SourceLoc loc;
	static readonly Value[] noArgs = new Value[0];

	/// <summary>A parser whose top-level code goes to the given list (e.g. a machine's global code), or a new one.</summary>
	public Parser(List<TAC.Line> code = null) { this.code = code ?? new List<TAC.Line>(); }

	public bool NeedMoreInput() { return needMore; }

	/// <summary>Drops any unfinished REPL input.</summary>
	public void PartialReset() { pending = null; needMore = false; }

	public TAC.Machine CreateVM(TextOutputMethod standardOutput) {
		return new TAC.Machine(new TAC.Context(code), standardOutput);
	}

	/// <summary>A function that runs the parsed module and returns what it returns, else its locals.</summary>
	public Function CreateImport() {
		// The code is copied so the extra Return line does not end up in the parser's own list.
		var fcode = new List<TAC.Line>(code);
		// If the module runs off its end, this returns the value of `locals`. An explicit return
		// statement in the module returns earlier.
		fcode.Add(new TAC.Line(null, Op.Return, new ValVar("locals")));
		return new Function(fcode);
	}

	public void Parse(string sourceCode, bool replMode = false) {
		// A REPL continuation is the saved text plus a newline plus the new input. A null source
		// is parsed as empty text.
		string text = replMode && pending != null ? pending + "\n" + sourceCode : sourceCode ?? "";
		// Remembered so a failed parse can drop exactly the lines it added.
		int baseCount = code.Count;
		// Clears pending up front, so a successful parse leaves no saved REPL text.
		PartialReset();
		try {
			toks = Lexer.Lex(text, errorContext);
			pos = depth = 0;
			this.replMode = replMode;
			cur = new FnState { code = code };
			while (true) {
				SkipEOL();
				if (Peek().kind == 'e') break;
				Statement();
				EndOfStatement();
			}
		} catch (CompilerException e) {
			// The code list is rolled back on any compile error, so a half-compiled statement
			// never runs.
			code.RemoveRange(baseCount, code.Count - baseCount);
			// Non-REPL parses and real syntax errors propagate. Only an IncompleteException in
			// REPL mode is turned into a wait for more input.
			if (!(replMode && e is IncompleteException)) throw;
			pending = text;
			needMore = true;
		}
	}

	//---- tokens

	Token Peek(int k = 0) { return toks[System.Math.Min(pos + k, toks.Count - 1)]; }
	/// <summary>
	/// Never moves past the end token, so repeated Next calls at the end keep returning it.
	/// </summary>
	Token Next() { var t = Peek(); if (pos < toks.Count - 1) pos++; return t; }
	/// <summary>
	/// Only operator and keyword tokens match, so a string literal "then" or an identifier is never
	/// mistaken for syntax.
	/// </summary>
	bool Is(string s, int k = 0) { var t = Peek(k); return (t.kind == 'o' || t.kind == 'k') && t.text == s; }
	void SkipEOL() { while (Peek().kind == 'l') Next(); }
	void Expect(string s) {
		if (!Is(s)) Fail("got " + Peek().Describe() + " where '" + s + "' is required");
		Next();
	}
	/// <summary>
	/// An error found at the end-of-input token becomes IncompleteException. For example, "x = (1
	/// +" fails in Primary at end of input, so the REPL asks for more instead of reporting an
	/// error.
	/// </summary>
	void Fail(string msg) {
		var where = new SourceLoc(errorContext, Peek().line);
		if (Peek().kind == 'e') throw new IncompleteException(msg, where);
		throw new CompilerException(msg, where);
	}
	/// <summary>
	/// `else` also ends a statement, so single-line `if c then return else x = 1` works.
	/// </summary>
	bool AtEndOfStatement() { var k = Peek().kind; return k == 'l' || k == 'e' || Is("else"); }
	void EndOfStatement() {
		if (Peek().kind != 'l' && Peek().kind != 'e') Fail("got " + Peek().Describe() + " where end of line is required");
	}
	string Identifier() {
		if (Peek().kind != 'i') Fail("got " + Peek().Describe() + " where an identifier is required");
		return Next().text;
	}

	//---- code output

	TAC.Line Emit(Op op, Value lhs, Value a = null, Value b = null, Value[] args = null) {
		// Each line is stamped with the location of the statement being compiled.
		var line = new TAC.Line(lhs, op, a, b) { args = args, location = loc };
		cur.code.Add(line);
		return line;
	}
	ValTemp Temp() { return new ValTemp(cur.temps++); }
	Value EmitT(Op op, Value a, Value b = null, Value[] args = null) {
		var t = Temp();
		Emit(op, t, a, b, args);
		return t;
	}
	static bool Special(string id) { return id == "self" || id == "super" || id == "locals" || id == "globals" || id == "outer"; }
	/// <summary>
	/// References made with @ and the special names (self, super, locals, globals, outer) are read
	/// as plain values and never auto-called.
	/// </summary>
	static bool IsRef(Value v) {
		return (v is ValVar vv && !vv.noInvoke && !Special(vv.identifier)) || (v is ValSeqElem e && !e.noInvoke);
	}
	/// <summary>The operand's value: a reference is called (if a function) or looked up, into a temp.</summary>
	Value Eval(Value v) { return IsRef(v) ? EmitT(Op.Call, v, null, noArgs) : v; }
	/// <summary>
	/// Points the jump at the index the next emitted line will have.
	/// </summary>
	void Patch(TAC.Line jump) { jump.target = cur.code.Count; }

	//---- statements

	void Statement() {
		// Every line emitted by this statement, including nested expression code, reports this
		// statement's line.
		loc = new SourceLoc(errorContext, Peek().line);
		// Temps from the previous statement are dead, so numbering restarts at the floor. A for
		// loop raises the floor to protect its own temps.
		cur.temps = cur.floor;
		var t = Peek();
		if (t.kind == 'k') {
			switch (t.text) {
			case "if": Next(); If(); return;
			case "while": Next(); While(); return;
			case "for": Next(); For(); return;
			case "break":
			case "continue":
				Next();
				if (cur.loops.Count == 0) Fail("'" + t.text + "' without open loop block");
				var loop = cur.loops[cur.loops.Count - 1];
				var jump = Emit(Op.Goto, null);
				// A break target is unknown until the loop closes, so the jump is queued. A
				// continue jumps straight back to the loop's top.
				if (t.text == "break") loop.breaks.Add(jump); else jump.target = loop.top;
				return;
			case "return":
				Next();
				// A bare `return` emits Return with no operand, giving a null result.
				Emit(Op.Return, null, AtEndOfStatement() ? null : Eval(Expr()));
				return;
			case "end":
			case "else":
				// For `end`, the message includes the following word, e.g. "'end while' without
				// matching block start".
				Fail("'" + t.text + (t.text == "end" ? " " + Peek(1).text : "") + "' without matching block start");
				break;
			}
		}
		ExprStatement();
	}

	/// <summary>Statements until one of the enders ("else", "end if", ...); returns the ender found (not consumed).</summary>
	string Block(string opener, params string[] enders) {
		// `depth` goes back down only when an ender is found. After an exception, the next Parse
		// resets it.
		depth++;
		var start = loc;
		while (true) {
			SkipEOL();
			// Running out of input inside a block is reported as incomplete, at the location of
			// the block's opening statement.
			if (Peek().kind == 'e') throw new IncompleteException("'" + opener + "' without matching '" + enders[enders.Length - 1] + "'", start);
			foreach (var e in enders) {
				string[] w = e.Split(' ');
				// A two-word ender such as "end if" needs both tokens in a row. The ender is left
				// for the caller to consume.
				if (Is(w[0]) && (w.Length == 1 || Is(w[1], 1))) { depth--; return e; }
			}
			Statement();
			EndOfStatement();
		}
	}
	void ExpectEnd(string what) { Expect("end"); Expect(what); }

	void If() {
		// The false-jump first skips the then-part. It is re-patched as else branches are found.
		var jump = Emit(Op.GotoIfFalse, null, Eval(Expr()));
		Expect("then");
		if (Peek().kind != 'l' && Peek().kind != 'e') {
			// single-line form: if cond then stmt [else stmt]
			Statement();
			if (Is("else")) {
				Next();
				// In the single-line form, the then-statement ends with a jump over the
				// else-statement, and the false-jump lands on the else-statement.
				var skip = Emit(Op.Goto, null);
				Patch(jump);
				Statement();
				Patch(skip);
			} else Patch(jump);
			return;
		}
		var ends = new List<TAC.Line>();
		while (true) {
			// For each `else`, a Goto to the end of the whole if is queued, and the previous
			// false-jump is patched to land on the else branch. For example, `if a then ... else
			// if b then ... end if` gives `ifFalse a → L1; ...; goto End; L1: ifFalse b → End;
			// ...; End:`.
			string ender = Block("if", "else", "end if");
			if (ender == "end if") break;
			Next();
			ends.Add(Emit(Op.Goto, null));
			Patch(jump);
			if (!Is("if")) {
				// A plain else has no condition of its own. Setting jump to null stops it being
				// patched again after `end if`.
				jump = null;
				Block("if", "end if");
				break;
			}
			Next();
			jump = Emit(Op.GotoIfFalse, null, Eval(Expr()));
			Expect("then");
		}
		ExpectEnd("if");
		// Without a plain else, the last condition's false-jump goes past the block.
		if (jump != null) Patch(jump);
		foreach (var e in ends) Patch(e);
	}

	void While() {
		// `top` is taken before the condition's code is emitted, so each iteration re-evaluates
		// the whole condition, including any calls in it.
		var loop = new Loop { top = cur.code.Count };
		var exit = Emit(Op.GotoIfFalse, null, Eval(Expr()));
		LoopBody(loop, "while");
		Patch(exit);
	}

	void For() {
		var loopVar = new ValVar(Identifier());
		Expect("in");
		// The sequence and index live in temps. The index starts at -1 because ForNext adds 1
		// before each use.
		var seq = Temp();
		Emit(Op.Assign, seq, Eval(Expr()));
		var idx = Temp();
		Emit(Op.Assign, idx, new ValNumber(-1));
		var loop = new Loop { top = cur.code.Count };
		var next = Emit(Op.ForNext, loopVar, seq, idx);
		int savedFloor = cur.floor;
		// Raising the floor keeps body statements from reusing the seq and idx temps. The old
		// floor is restored after `end for`.
		cur.floor = cur.temps;
		LoopBody(loop, "for");
		cur.floor = savedFloor;
		// ForNext jumps here, just past the loop's closing Goto, when the sequence is exhausted.
		Patch(next);
	}

	void LoopBody(Loop loop, string kind) {
		// Loops are kept as a stack, so break and continue always act on the innermost open loop
		// in the current function.
		cur.loops.Add(loop);
		Block(kind, "end " + kind);
		ExpectEnd(kind);
		cur.loops.RemoveAt(cur.loops.Count - 1);
		// The closing Goto is emitted before breaks are patched, so breaks land after it and leave
		// the loop.
		Emit(Op.Goto, null).target = loop.top;
		foreach (var b in loop.breaks) Patch(b);
	}

	/// <summary>Assignment, call statement (arguments without parentheses), or expression statement.</summary>
	void ExprStatement() {
		// At REPL top level, an expression's value is sent to Implicit output instead of being
		// discarded.
		bool implicitOut = replMode && depth == 0;
		Value v;
		var t = Peek();
		// Only statements that start with an identifier or a bracket can be assignments or call
		// statements, so only these are parsed with the statement-start rules.
		if (t.kind == 'i' || t.kind == 'o' && (t.text == "(" || t.text == "[" || t.text == "{")) {
			v = Postfix(true);
			// A reference followed by something that starts an argument is a call statement
			// without parentheses, e.g. `print "hi", 2`.
			if (IsRef(v) && StartsArgs()) {
				var args = new List<Value>();
				do {
					// After each comma, a newline may come before the next argument.
					if (args.Count > 0) { Next(); SkipEOL(); }
					args.Add(Eval(Expr()));
				} while (Is(","));
				var lhs = implicitOut ? Temp() : null;
				Emit(Op.Call, lhs, v, null, args.ToArray());
				if (implicitOut) Emit(Op.Implicit, null, lhs);
				return;
			}
			if (Is("=")) {
				if (!(v is ValVar || v is ValSeqElem)) Fail("invalid assignment target");
				Next();
				Emit(Op.Assign, v, Eval(Expr()));
				return;
			}
			// Compound assignment. For example, `x += 2` emits `t0 = call x; t1 = t0 + 2; x = t1`.
			// The target reference itself is kept unevaluated so Store can write it.
			if (Peek().kind == 'o' && Peek().text.Length == 2 && Peek().text[1] == '=' && "+-*/%^".Contains(Peek().text[0])) {
				if (!(v is ValVar || v is ValSeqElem)) Fail("invalid assignment target");
				var op = BinaryOps[Next().text.Substring(0, 1)];
				SkipEOL();
				var lhsVal = Eval(v);
				Emit(Op.Assign, v, EmitT(op, lhsVal, Eval(Expr())));
				return;
			}
			// Otherwise the parsed operand is the left side of a longer expression, such as `x +
			// 1` or `a == b`.
			v = Binary(0, v);
		} else v = Expr();
		// Outside the REPL, a bare reference statement such as `f` calls f with no arguments.
		// Other expression results are dropped.
		if (implicitOut) Emit(Op.Implicit, null, Eval(v));
		else if (IsRef(v)) Emit(Op.Call, null, v, null, noArgs);
	}

	/// <summary>Whether the next token starts the arguments of a call statement (e.g. print "hi", f -1).</summary>
	bool StartsArgs() {
		// At a statement start, `[` or `(` after a space begins arguments. A minus starts an
		// argument only when it has a space before it and none after: `f -1` passes -1, while `f -
		// 1` and `f-1` subtract.
		var t = Peek();
		switch (t.kind) {
		case 'n': case 's': case 'i': return true;
		case 'k': return t.text == "not" || t.text == "new" || t.text == "function" || t.text == "null" || t.text == "true" || t.text == "false";
		case 'o':
			if (t.text == "{" || t.text == "@") return true;
			if (t.text == "(" || t.text == "[") return t.space;
			return t.text == "-" && t.space && !Peek(1).space;
		}
		return false;
	}

	//---- expressions

	static readonly Dictionary<string, Op> BinaryOps = new Dictionary<string, Op> {
		{"+", Op.Plus}, {"-", Op.Minus}, {"*", Op.Times}, {"/", Op.Divide}, {"%", Op.Mod}, {"^", Op.Pow},
		{"==", Op.Eq}, {"!=", Op.Ne}, {"<", Op.Lt}, {"<=", Op.Le}, {">", Op.Gt}, {">=", Op.Ge}, {"isa", Op.IsA} };
	/// <summary>
	/// Higher numbers bind tighter: or 1, and 2, isa 4, comparisons 5, + - 6, * / % 7, ^ 9.
	/// </summary>
	const int PrecIsa = 4, PrecCompare = 5, PrecPow = 9;

	static int Precedence(Token t) {
		if (t.kind != 'o' && t.kind != 'k') return -1;
		switch (t.text) {
		case "or": return 1;
		case "and": return 2;
		case "isa": return PrecIsa;
		case "==": case "!=": case "<": case "<=": case ">": case ">=": return PrecCompare;
		case "+": case "-": return 6;
		case "*": case "/": case "%": return 7;
		case "^": return PrecPow;
		}
		return -1;
	}

	Value Expr() { return Binary(0, Unary()); }

	/// <summary>Binary operators of at least minPrec, with left already parsed.</summary>
	Value Binary(int minPrec, Value left) {
		while (true) {
			int prec = Precedence(Peek());
			// Stops at any token that isn't a binary operator, or at a looser operator, which is
			// left for an outer call to handle.
			if (prec < minPrec || prec < 0) return left;
			string op = Next().text;
			// A line may break right after a binary operator.
			SkipEOL();
			if (op == "and" || op == "or") {
				// short-circuit: result is 1 or 0
				var r = Temp();
				Emit(Op.Truth, r, Eval(left));
				var jump = Emit(op == "and" ? Op.GotoIfFalse : Op.GotoIfTrue, null, r);
				Emit(Op.Truth, r, Eval(Binary(prec + 1, Unary())));
				Patch(jump);
				left = r;
			} else if (prec == PrecCompare) {
				// chained comparisons: a < b < c means (a < b) and (b < c)
				Value a = Eval(left), result = null;
				while (true) {
					Value b = Eval(Binary(prec + 1, Unary()));
					var t = EmitT(BinaryOps[op], a, b);
					result = result == null ? t : EmitT(Op.Times, result, t);
					if (Precedence(Peek()) != PrecCompare) break;
					op = Next().text;
					SkipEOL();
					a = b;
				}
				left = result;
			} else {
				var a = Eval(left);
				// `^` parses its right side at its own precedence, so it groups to the right:
				// 2^3^2 = 2^9 = 512.
				var b = Eval(Binary(op == "^" ? prec : prec + 1, Unary()));
				left = EmitT(BinaryOps[op], a, b);
			}
		}
	}

	Value Unary() {
		if (Is("not")) {
			Next();
			// The operand of `not` includes isa, comparisons and arithmetic, so `not a == b` means
			// not (a == b), while `not a and b` means (not a) and b.
			return EmitT(Op.Not, Eval(Binary(PrecIsa, Unary())));
		}
		if (Is("-")) {
			Next();
			// The operand of unary minus includes ^, so `-2^2` is -4. A numeric literal is folded
			// into a negative constant instead of emitting Neg.
			var v = Eval(Binary(PrecPow, Unary()));
			return v is ValNumber n ? new ValNumber(-n.value) : EmitT(Op.Neg, v);
		}
		if (Is("new")) {
			Next();
			return EmitT(Op.New, Eval(Unary()));
		}
		if (Is("@")) {
			Next();
			var v = Postfix(false);
			// @ makes a fresh copy of the reference with noInvoke set, so a function value is
			// fetched without being called. Other operands pass through unchanged.
			if (v is ValVar vv) return new ValVar(vv.identifier) { noInvoke = true };
			if (v is ValSeqElem e) return new ValSeqElem(e.sequence, e.index) { noInvoke = true };
			return v;
		}
		return Postfix(false);
	}

	/// <summary>A primary with its . [] () suffixes.  At a statement start, [ or ( after a space begins arguments instead.</summary>
	Value Postfix(bool statementStart) {
		var v = Primary();
		while (true) {
			var t = Peek();
			if (t.kind != 'o') return v;
			if (t.text == ".") {
				Next();
				// `.name` builds an unevaluated element reference, so it can be assigned to or
				// called with the container as self.
				v = new ValSeqElem(Container(v), new ValString(Identifier()));
			} else if (t.text == "[" && !(statementStart && t.space)) {
				Next();
				SkipEOL();
				Value from = null;
				if (!Is(":")) from = Eval(Expr());
				SkipEOL();
				if (Is(":")) {
					Next();
					SkipEOL();
					Value to = Is("]") ? null : Eval(Expr());
					SkipEOL();
					Expect("]");
					// An omitted bound is passed as a null operand, which Slice reads as the start
					// or end.
					v = EmitT(Op.Slice, Container(v), null, new[] { from, to });
				} else {
					Expect("]");
					v = new ValSeqElem(Container(v), from);
				}
			} else if (t.text == "(" && !(statementStart && t.space)) {
				Next();
				// The callee is passed unevaluated, so DoCall can find self and super through an
				// element reference.
				v = EmitT(Op.Call, v, null, List(")"));
			} else return v;
		}
	}

	/// <summary>
	/// Special names stay as variables, so `super.x` reaches ContainerOf's super handling. Any
	/// other container is evaluated (and called if it is a function) into a temp first.
	/// </summary>
	Value Container(Value v) { return v is ValVar vv && Special(vv.identifier) ? v : Eval(v); }

	/// <summary>Comma-separated expressions up to the closer (already past the opener).</summary>
	Value[] List(string closer) {
		var items = new List<Value>();
		SkipEOL();
		// Newlines are allowed between items and around commas. The closer is consumed before
		// returning.
		while (!Is(closer)) {
			if (items.Count > 0) { Expect(","); SkipEOL(); }
			items.Add(Eval(Expr()));
			SkipEOL();
		}
		Next();
		return items.ToArray();
	}

	Value Primary() {
		var t = Peek();
		switch (t.kind) {
		case 'n': Next(); return new ValNumber(t.num);
		case 's': Next(); return new ValString(t.text);
		case 'i': Next(); return new ValVar(t.text);
		case 'k':
			switch (t.text) {
			// The null literal is a C# null operand.
			case "null": Next(); return null;
			case "true": Next(); return ValNumber.one;
			case "false": Next(); return ValNumber.zero;
			case "function": Next(); return FunctionLiteral();
			}
			break;
		case 'o':
			if (t.text == "(") {
				Next();
				SkipEOL();
				var v = Eval(Expr());
				SkipEOL();
				Expect(")");
				return v;
			}
			if (t.text == "[") {
				Next();
				return EmitT(Op.MakeList, null, null, List("]"));
			}
			if (t.text == "{") {
				Next();
				var items = new List<Value>();
				SkipEOL();
				// Keys and values are stored alternately in one args array, and MakeMap reads them
				// back in pairs.
				while (!Is("}")) {
					if (items.Count > 0) { Expect(","); SkipEOL(); }
					items.Add(Eval(Expr()));
					SkipEOL();
					Expect(":");
					SkipEOL();
					items.Add(Eval(Expr()));
					SkipEOL();
				}
				Next();
				return EmitT(Op.MakeMap, null, null, items.ToArray());
			}
			break;
		}
		Fail("got " + t.Describe() + " where an expression is required");
		return null;
	}

	Value FunctionLiteral() {
		var fn = new Function(new List<TAC.Line>());
		if (Is("(")) {
			Next();
			SkipEOL();
			while (!Is(")")) {
				if (fn.parameters.Count > 0) { Expect(","); SkipEOL(); }
				string name = Identifier();
				Value def = null;
				// A default value must be a literal constant, not an expression.
				if (Is("=")) { Next(); def = Constant(); }
				fn.parameters.Add(new Function.Param(name, def));
				SkipEOL();
			}
			Next();
		}
		var outer = cur;
		var outerLoc = loc;
		// Swapping in a fresh state gives the body its own code list, temp numbering and loop
		// stack, so a break inside the function can't target a loop outside it.
		cur = new FnState { code = fn.code };
		Block("function", "end function");
		ExpectEnd("function");
		cur = outer;
		loc = outerLoc;
		// At run time BindFunc attaches the variables of the frame that evaluates the literal,
		// giving the function its outer scope.
		return EmitT(Op.BindFunc, new ValFunction(fn));
	}

	Value Constant() {
		// A minus sign is accepted only before a number.
		bool neg = Is("-");
		if (neg) Next();
		var t = Next();
		if (t.kind == 'n') return new ValNumber(neg ? -t.num : t.num);
		if (!neg && t.kind == 's') return new ValString(t.text);
		if (!neg && t.kind == 'k' && (t.text == "null" || t.text == "true" || t.text == "false")) {
			return t.text == "null" ? null : ValNumber.Truth(t.text == "true");
		}
		pos--;
		Fail("got " + t.Describe() + " where a default value (number, string, true, false or null) is required");
		return null;
	}
}

}
