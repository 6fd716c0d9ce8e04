using UnityEngine;
using Miniscript;

public partial class MiniMicroAPI : MonoBehaviour {

	#region Display classes

	/// <summary>
	/// The base class of every display map: `mode` (off unless a subclass says otherwise) and
	/// `index` (the layer number, which each display map sets for itself).
	/// </summary>
	public static ValMap DisplayClass() {
		if (displayClass != null) return displayClass;
		displayClass = new ValMap();
		displayClass["mode"] = DisplayModeModule()["off"];
		displayClass["index"] = null;
		displayClass.assignOverride = DisallowAllAssignment;
		return displayClass;
	}

	public static ValMap SolidColorDisplayClass() {
		if (solidColorDisplayClass != null) return solidColorDisplayClass;
		solidColorDisplayClass = new ValMap();
		solidColorDisplayClass.SetElem(ValString.magicIsA, DisplayClass());
		solidColorDisplayClass["mode"] = DisplayModeModule()["solidColor"];
		solidColorDisplayClass["color"] = new ValString("#000000FF");
		solidColorDisplayClass.assignOverride = DisallowAllAssignment;
		return solidColorDisplayClass;
	}

	/// <summary>
	/// The text display class: clear, plus the defaults of color, backColor, delimiter, row and
	/// column (each text display map keeps its own values of these).
	/// </summary>
	public static ValMap TextDisplayClass() {
		if (textDisplayClass != null) return textDisplayClass;
		textDisplayClass = new ValMap();
		textDisplayClass.SetElem(ValString.magicIsA, DisplayClass());
		textDisplayClass["mode"] = DisplayModeModule()["text"];
		textDisplayClass["color"] = new ValString("#FFFFFFFF");
		textDisplayClass["backColor"] = new ValString("#00000000");
		textDisplayClass["delimiter"] = new ValString("\r");
		textDisplayClass["row"] = new ValNumber(25);
		textDisplayClass["column"] = ValNumber.zero;

		// clear: blanks the display and puts the cursor at the top left.
		var f = Intrinsic.Create("");
		f.AddParam("self");
		f.code = (context, partialResult) => {
			var self = context.GetVar("self") as ValMap;
			var handle = self == null ? null : self.Lookup(_handle) as ValWrapper;
			var display = handle == null ? null : handle.content as TextDisplay;
			if (display != null) display.Clear();
			return Intrinsic.Result.Null;
		};
		textDisplayClass["clear"] = f.GetFunc();

		textDisplayClass.assignOverride = DisallowAllAssignment;
		return textDisplayClass;
	}

	/// <summary>
	/// The map of display layer n.  A layer that is off gives a map with mode off, whose `mode`
	/// assignment switches the layer on.
	/// </summary>
	public ValMap GetOrCreateDisplay(int n) {
		if (n < 0 || n > 7) throw new IndexException("display index out of range: " + n);
		var display = displayManager.GetDisplay(n);
		if (display != null) return display.GetMap();
		var map = new ValMap();
		map.SetElem(ValString.magicIsA, DisplayClass());
		map["index"] = new ValNumber(n);
		map.assignOverride = (key, value) => {
			if (key.ToString() != "mode") return false;
			displayManager.SetDisplayMode(n, (DisplayManager.Mode)value.IntValue());
			return true;
		};
		return map;
	}

	/// <summary>
	/// Assignment override of the class maps: scripts may not change them.
	/// </summary>
	public static bool DisallowAllAssignment(Value key, Value value) {
		throw new RuntimeException("Assignment to protected map");
	}

	#endregion
}
