using System;
using System.Collections.Generic;
using UnityEngine;
using Miniscript;

public partial class MiniMicroAPI : MonoBehaviour {

	#region Key and Mouse

	/// <summary>
	/// The key module: the keys typed (the console's key buffer), keys held, and input axes.
	/// </summary>
	public static ValMap KeyModule() {
		if (keyModule != null) return keyModule;
		keyModule = new ValMap();
		keyModule.assignOverride = DisallowAllAssignment;

		Intrinsic f;
		f = Intrinsic.Create("");
		f.code = (context, partialResult) => {
			var shell = context.interpreter.hostData as Shell;
			return shell.console.keyBuffer.Count > 0 ? Intrinsic.Result.True : Intrinsic.Result.False;
		};
		keyModule["available"] = f.GetFunc();

		// get: the shell's _getKey (waits until a key is in the buffer, then takes it).
		keyModule["get"] = Intrinsic.GetByName("_getKey").GetFunc();

		f = Intrinsic.Create("");
		f.code = (context, partialResult) => {
			(context.interpreter.hostData as Shell).console.keyBuffer.Clear();
			return Intrinsic.Result.Null;
		};
		keyModule["clear"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("keyName", "space");
		f.code = (context, partialResult) => {
			string name = MiniscriptUtils.GetString(context.variables, "keyName", "space");
			return Input.GetKey(name) ? Intrinsic.Result.True : Intrinsic.Result.False;
		};
		keyModule["pressed"] = f.GetFunc();

		// The names Input knows, one per key code (the last one it adds for each).
		f = Intrinsic.Create("");
		f.code = (context, partialResult) => {
			if (keyNames == null) {
				var names = new List<Value>();
				var seen = new HashSet<string>();
				foreach (KeyCode kc in Enum.GetValues(typeof(KeyCode))) {
					if (kc == KeyCode.None) continue;
					string name = Input.KeyNameFromCode(kc);
					if (name != "" && seen.Add(name)) names.Add(new ValString(name));
				}
				keyNames = new ValList(names);
			}
			return new Intrinsic.Result(keyNames);
		};
		keyModule["keyNames"] = f.GetFunc();

		f = Intrinsic.Create("");
		f.AddParam("axisName", "Horizontal");
		f.code = (context, partialResult) => {
			string name = MiniscriptUtils.GetString(context.variables, "axisName", "Horizontal");
			return new Intrinsic.Result(Input.GetAxis(name));
		};
		keyModule["axis"] = f.GetFunc();

		return keyModule;
	}

	/// <summary>
	/// The mouse module: x and y (kept current by Update) and the buttons.
	/// </summary>
	public static ValMap MouseModule() {
		if (mouseModule != null) return mouseModule;
		mouseModule = new ValMap();
		mouseModule.assignOverride = DisallowAllAssignment;
		mouseModule.map[_x] = ValNumber.zero;
		mouseModule.map[_y] = ValNumber.zero;

		Intrinsic f;
		f = Intrinsic.Create("");
		f.AddParam("which", 0);
		f.code = (context, partialResult) => {
			int which = MiniscriptUtils.GetInt(context.variables, "which", 0);
			return Input.GetMouseButton(which) ? Intrinsic.Result.True : Intrinsic.Result.False;
		};
		mouseModule["button"] = f.GetFunc();

		return mouseModule;
	}

	#endregion
}
