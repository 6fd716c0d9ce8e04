namespace Miniscript {

/// <summary>A place in the source: the file (or other context name) and the line number.</summary>
public class SourceLoc {
	public string context;
	public int lineNum;
	public SourceLoc(string context, int lineNum) { this.context = context; this.lineNum = lineNum; }
	public override string ToString() { return "[" + (context == null ? "" : context + " ") + "line " + lineNum + "]"; }
}

/// <summary>An error in a script, with the place where it happened.</summary>
public class MiniscriptException : System.Exception {
	public SourceLoc location;
	public MiniscriptException(string message) : base(message) { }
	protected virtual string Kind { get { return "Error"; } }
	/// <summary>The message as shown to the user, e.g. "Runtime Error: ... [line 3]".</summary>
	public string Description() {
		return Kind + ": " + Message + (location == null ? "" : " " + location);
	}
}

public class CompilerException : MiniscriptException {
	public CompilerException(string message, SourceLoc location = null) : base(message) { this.location = location; }
	protected override string Kind { get { return "Compiler Error"; } }
}

/// <summary>Source ended inside an unfinished block or expression (in the REPL: more input needed).</summary>
public class IncompleteException : CompilerException {
	public IncompleteException(string message, SourceLoc location) : base(message, location) { }
}

public class RuntimeException : MiniscriptException {
	public RuntimeException(string message) : base(message) { }
	protected override string Kind { get { return "Runtime Error"; } }
}

public class IndexException : RuntimeException {
	public IndexException() : base("Index Error (index out of range)") { }
	public IndexException(string message) : base(message) { }
}

public class KeyException : RuntimeException {
	public KeyException(string key, string where = "map") : base("Key Not Found: '" + key + "' not found in " + where) { }
}

public class TypeException : RuntimeException {
	public TypeException(string message) : base(message) { }
}

public class LimitExceededException : RuntimeException {
	public LimitExceededException(string message) : base(message) { }
}

}
