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

}	// end namespace Miniscript
