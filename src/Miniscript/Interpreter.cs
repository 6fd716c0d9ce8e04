using System;

namespace Miniscript {

/// <summary>
/// Compiles and runs a program, or a line at a time (REPL), in time slices.  Errors go to errorOutput
/// with their line and stop the program.
/// </summary>
public class Interpreter {
	public TextOutputMethod standardOutput, errorOutput;
	/// <summary>Receives the value of an expression statement typed at the REPL.</summary>
	public TextOutputMethod implicitOutput;
	public object hostData;
	public TAC.Machine vm;
	string source;
	Parser parser;

	public Interpreter(string source = null, TextOutputMethod standardOutput = null, TextOutputMethod errorOutput = null) {
		this.source = source;
		this.standardOutput = standardOutput ?? ((s, lineBreak) => { if (lineBreak) System.Console.WriteLine(s); else System.Console.Write(s); });
		this.errorOutput = errorOutput ?? this.standardOutput;
		Intrinsics.InitIfNeeded();
	}

	public void Stop() {
		if (vm != null) vm.Stop();
		if (parser != null) parser.PartialReset();
	}

	public void Reset(string source = "") {
		this.source = source;
		parser = null;
		vm = null;
	}

	/// <summary>Compiles the source, if not done yet; a compile error is reported and leaves vm null.</summary>
	public void Compile() {
		if (vm != null) return;
		parser = new Parser();
		try {
			parser.Parse(source);
			NewMachine();
		} catch (MiniscriptException e) {
			ReportError(e);
			parser = null;
			vm = null;
		}
	}

	void NewMachine() {
		vm = parser.CreateVM(standardOutput);
		vm.interpreter = new WeakReference(this);
	}

	/// <summary>Runs until the program ends, timeLimit seconds pass, or (if returnEarly) the machine yields.</summary>
	public void RunUntilDone(double timeLimit = 60, bool returnEarly = true) {
		if (vm == null) {
			Compile();
			if (vm == null) return;
		}
		vm.yielding = false;
		Run(timeLimit, returnEarly);
	}

	void Run(double timeLimit, bool returnEarly) {
		var machine = vm;
		try {
			double start = machine.Clock();
			int n = 0;
			while (!machine.done && vm == machine) {
				if ((++n & 15) == 0 && machine.Clock() - start > timeLimit) return;
				machine.Step();
				if (machine.yielding && returnEarly) return;
			}
		} catch (MiniscriptException e) {
			ReportError(e);
			if (vm == machine) Stop();
		}
	}

	/// <summary>Compiles and runs one line of input; an unfinished block waits (NeedMoreInput) for more lines.</summary>
	public void REPL(string sourceLine, double timeLimit = 60) {
		if (parser == null) parser = new Parser(vm == null ? null : vm.globalContext.code);
		if (vm == null) NewMachine();
		else if (vm.done && !parser.NeedMoreInput()) vm.globalContext.ClearCode();
		if (sourceLine == null) return;
		try {
			parser.Parse(sourceLine, true);
		} catch (MiniscriptException e) {
			ReportError(e);
			Stop();
			return;
		}
		if (parser.NeedMoreInput()) return;
		vm.yielding = false;
		Run(timeLimit, true);
	}

	public bool Running() { return vm != null && !vm.done; }

	public bool NeedMoreInput() { return parser != null && parser.NeedMoreInput(); }

	public Value GetGlobalValue(string varName) {
		if (vm == null) return null;
		return vm.globalContext.variables.map.TryGetValue(new ValString(varName), out Value v) ? v : null;
	}

	public void SetGlobalValue(string varName, Value value) {
		if (vm != null) vm.globalContext.variables.map[new ValString(varName)] = value;
	}

	void ReportError(MiniscriptException e) {
		errorOutput(e.Description(), true);
	}
}

}
