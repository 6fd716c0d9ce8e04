// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

namespace Miniscript {
public abstract class Value {
	public override string ToString() { throw new System.NotImplementedException(); }
	public abstract string ToString(TAC.Machine vm);
	public virtual int IntValue() { throw new System.NotImplementedException(); }
	public virtual float FloatValue() { throw new System.NotImplementedException(); }
	public virtual double DoubleValue() { throw new System.NotImplementedException(); }
	public virtual bool BoolValue() { throw new System.NotImplementedException(); }
	public abstract int Hash();
	public abstract double Equality(Value rhs);
	public virtual bool IsA(Value type, TAC.Machine vm) { throw new System.NotImplementedException(); }
}
public class ValNumber : Miniscript.Value {
	public double value;
	public ValNumber(double value) { }
	public static ValNumber zero { get; }
	public static ValNumber one { get; }
	public override string ToString(TAC.Machine vm) { throw new System.NotImplementedException(); }
	public override int Hash() { throw new System.NotImplementedException(); }
	public override double Equality(Value rhs) { throw new System.NotImplementedException(); }
}
public class ValString : Miniscript.Value {
	public string value;
	public ValString(string value) { }
	public static ValString magicIsA;
	public static ValString empty { get; }
	public override string ToString(TAC.Machine vm) { throw new System.NotImplementedException(); }
	public override int Hash() { throw new System.NotImplementedException(); }
	public override double Equality(Value rhs) { throw new System.NotImplementedException(); }
}
public class ValList : Miniscript.Value {
	public List<Value> values;
	public ValList(List<Value> values = null) { }
	public override string ToString(TAC.Machine vm) { throw new System.NotImplementedException(); }
	public override int Hash() { throw new System.NotImplementedException(); }
	public override double Equality(Value rhs) { throw new System.NotImplementedException(); }
}
public class ValMap : Miniscript.Value {
	public void SetElem(Value index, Value value) { throw new System.NotImplementedException(); }
	public Dictionary<Value, Value> map;
	public AssignOverrideFunc assignOverride;
	public ValMap() { }
	public Value this[string identifier] { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
	public bool ContainsKey(string identifier) { throw new System.NotImplementedException(); }
	public bool ContainsKey(Value key) { throw new System.NotImplementedException(); }
	public Value Lookup(Value key) { throw new System.NotImplementedException(); }
	public Value Lookup(Value key, out ValMap valueFoundIn) { throw new System.NotImplementedException(); }
	public override string ToString(TAC.Machine vm) { throw new System.NotImplementedException(); }
	public override int Hash() { throw new System.NotImplementedException(); }
	public override double Equality(Value rhs) { throw new System.NotImplementedException(); }
	public delegate bool AssignOverrideFunc(Value key, Value value);
}
public class Function {
}
public class ValFunction : Miniscript.Value {
	public Function function;
	public ValFunction(Function function) { }
	public override string ToString(TAC.Machine vm) { throw new System.NotImplementedException(); }
	public override int Hash() { throw new System.NotImplementedException(); }
	public override double Equality(Value rhs) { throw new System.NotImplementedException(); }
}
public class ValTemp : Miniscript.Value {
	public ValTemp(int tempNum) { }
	public override string ToString(TAC.Machine vm) { throw new System.NotImplementedException(); }
	public override int Hash() { throw new System.NotImplementedException(); }
	public override double Equality(Value rhs) { throw new System.NotImplementedException(); }
}
public class ValVar : Miniscript.Value {
	public ValVar(string identifier) { }
	public override string ToString(TAC.Machine vm) { throw new System.NotImplementedException(); }
	public override int Hash() { throw new System.NotImplementedException(); }
	public override double Equality(Value rhs) { throw new System.NotImplementedException(); }
}
public class Intrinsic {
	public static Intrinsic GetByName(string name) { throw new System.NotImplementedException(); }
	public IntrinsicCode code;
	public static Dictionary<Value, string> shortNames;
	public static Intrinsic Create(string name) { throw new System.NotImplementedException(); }
	public void AddParam(string name, Value defaultValue = null) { throw new System.NotImplementedException(); }
	public void AddParam(string name, double defaultValue) { throw new System.NotImplementedException(); }
	public void AddParam(string name, string defaultValue) { throw new System.NotImplementedException(); }
	public ValFunction GetFunc() { throw new System.NotImplementedException(); }
	public class Result {
		public Value result;
		public Result(Value result, bool done = true) { }
		public Result(double resultNum) { }
		public Result(string resultStr) { }
		public static Result Null { get; }
		public static Result True { get; }
		public static Result False { get; }
		public static Result Waiting { get; }
	}
}
public static class TAC {
	public class Line {
	}
	public class Context {
		public ValMap variables;
		public Context parent;
		public Machine vm;
		public Interpreter interpreter { get; }
		public Context(List<Line> code) { }
		public void Reset(bool clearVariables = true) { throw new System.NotImplementedException(); }
		public Value GetTemp(int tempNum) { throw new System.NotImplementedException(); }
		public void SetVar(string identifier, Value value) { throw new System.NotImplementedException(); }
		public Value GetVar(string identifier) { throw new System.NotImplementedException(); }
		public Value GetLocal(string identifier, Value defaultValue = null) { throw new System.NotImplementedException(); }
		public int GetLocalInt(string identifier, int defaultValue = 0) { throw new System.NotImplementedException(); }
		public float GetLocalFloat(string identifier, float defaultValue = 0) { throw new System.NotImplementedException(); }
		public string GetLocalString(string identifier, string defaultValue = null) { throw new System.NotImplementedException(); }
		public Value ValueInContext(Value value) { throw new System.NotImplementedException(); }
	}
	public class Machine {
		public double runTime;
		public WeakReference interpreter;
		public TextOutputMethod standardOutput;
		public bool yielding;
		public ValMap listType;
		public ValMap mapType;
		public ValMap numberType;
		public ValMap stringType;
		public ValMap versionMap;
		public Context globalContext { get; }
		public Machine(Context globalContext, TextOutputMethod standardOutput) { }
		public void Reset() { throw new System.NotImplementedException(); }
		public void ManuallyPushCall(ValFunction func, Value resultStorage = null, List<Value> arguments = null) { throw new System.NotImplementedException(); }
		public List<SourceLoc> GetStack() { throw new System.NotImplementedException(); }
	}
}
public class Interpreter {
	public TextOutputMethod implicitOutput;
	public object hostData;
	public TAC.Machine vm;
	public Interpreter(string source = null, TextOutputMethod standardOutput = null, TextOutputMethod errorOutput = null) { }
	public void Stop() { throw new System.NotImplementedException(); }
	public void Reset(string source = "") { throw new System.NotImplementedException(); }
	public void Compile() { throw new System.NotImplementedException(); }
	public void RunUntilDone(double timeLimit = 60, bool returnEarly = true) { throw new System.NotImplementedException(); }
	public void REPL(string sourceLine, double timeLimit = 60) { throw new System.NotImplementedException(); }
	public bool Running() { throw new System.NotImplementedException(); }
	public bool NeedMoreInput() { throw new System.NotImplementedException(); }
	public Value GetGlobalValue(string varName) { throw new System.NotImplementedException(); }
	public void SetGlobalValue(string varName, Value value) { throw new System.NotImplementedException(); }
}
public class Parser {
	public string errorContext;
	public void Parse(string sourceCode, bool replMode = false) { throw new System.NotImplementedException(); }
	public Function CreateImport() { throw new System.NotImplementedException(); }
}
public class SourceLoc {
	public string context;
	public int lineNum;
}
public class MiniscriptException : System.Exception {
}
public class RuntimeException : Miniscript.MiniscriptException {
	public RuntimeException(string message) { }
}
public class IndexException : Miniscript.RuntimeException {
	public IndexException() : base(null) { }
	public IndexException(string message) : base(message) { }
}
public class TypeException : Miniscript.RuntimeException {
	public TypeException(string message) : base(message) { }
}
public class CodeEditor : UnityEngine.MonoBehaviour {
	public string source { get; set; }
	public string[] sourceArray { get; }
	public void MoveCaretToPosition(TextPosition pos) { throw new System.NotImplementedException(); }
	public struct TextPosition {
		public TextPosition(int line, int offset) { this = default; }
	}
}
}
