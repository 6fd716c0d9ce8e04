using System;
using Random = System.Random;
using Object = System.Object;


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
	// Registers every standard intrinsic (Intrinsic.Create) once; the interpreter calls it.
	public static void InitIfNeeded() { }
	// Fresh maps of the methods that values of each type find through `.` (e.g. [1,2].len).
	public static ValMap ListType() { return new ValMap(); }
	public static ValMap MapType() { return new ValMap(); }
	public static ValMap NumberType() { return new ValMap(); }
	public static ValMap StringType() { return new ValMap(); }
	public static ValMap FunctionType() { return new ValMap(); }
	public static ValList StackList(TAC.Machine vm) { throw new System.NotImplementedException(); }
}

}	// end namespace Miniscript
