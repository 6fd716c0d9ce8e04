using System.Text;
using UnityEngine;
using Miniscript;

/// <summary>
/// A text layer: cols x rows character cells, each with its own text and background colour.
/// Row 0 is the bottom row; printing goes on at the cursor, wraps at the right edge and scrolls
/// up past the bottom.
/// </summary>
public class TextDisplay : DisplayBase {
	public int cols = 68;
	public int rows = 26;
	public string delimiter = "\r";		// what PrintLine adds after each line
	public Color textColor = Color.white;
	public Color backColor = new Color(0, 0, 0, 0);

	char[,] chars;			// chars[row, col]
	Color[,] fore, back;
	int curRow, curCol;

	static ValString _row = new ValString("row");
	static ValString _column = new ValString("column");

	protected void Awake() {
		if (chars == null) Clear();
	}

	public override void Init() {
		Clear();
	}

	/// <summary>
	/// Blanks every cell (with the current background colour) and puts the cursor at the top left.
	/// </summary>
	public void Clear() {
		chars = new char[rows, cols];
		fore = new Color[rows, cols];
		back = new Color[rows, cols];
		for (int r = 0; r < rows; r++) ClearRow(r);
		SetCursor(rows - 1, 0);
	}

	void ClearRow(int r) {
		for (int c = 0; c < cols; c++) {
			chars[r, c] = ' ';
			fore[r, c] = textColor;
			back[r, c] = backColor;
		}
	}

	/// <summary>
	/// Prints s at the cursor; "\n" and "\r" start a new line.
	/// </summary>
	public void Print(string s) {
		if (s == null) return;
		foreach (char ch in s) {
			if (ch == '\n' || ch == '\r') {
				NextLine();
				continue;
			}
			if (curCol >= cols) NextLine();
			chars[curRow, curCol] = ch;
			fore[curRow, curCol] = textColor;
			back[curRow, curCol] = backColor;
			curCol++;
		}
		NoteCursor();
	}

	/// <summary>
	/// Moves the cursor to the start of the next row, scrolling everything up at the bottom.
	/// </summary>
	public void NextLine() {
		curCol = 0;
		if (curRow > 0) {
			curRow--;
		} else {
			for (int r = rows - 1; r > 0; r--) {
				for (int c = 0; c < cols; c++) {
					chars[r, c] = chars[r-1, c];
					fore[r, c] = fore[r-1, c];
					back[r, c] = back[r-1, c];
				}
			}
			ClearRow(0);
		}
		NoteCursor();
	}

	public void SetCursor(int row, int col) {
		curRow = System.Math.Clamp(row, 0, rows - 1);
		curCol = System.Math.Clamp(col, 0, cols - 1);
		NoteCursor();
	}

	public RowCol GetCursor() {
		return new RowCol(curRow, curCol);
	}

	/// <summary>
	/// The characters of one row (0 = bottom).
	/// </summary>
	public string GetRowText(int row) {
		var sb = new StringBuilder(cols);
		for (int c = 0; c < cols; c++) sb.Append(chars[row, c]);
		return sb.ToString();
	}

	void NoteCursor() {
		if (map == null) return;
		map.map[_row] = new ValNumber(curRow);
		map.map[_column] = new ValNumber(curCol);
	}

	#region DisplayBase methods

	public override ValMap GetClass() {
		return MiniMicroAPI.TextDisplayClass();
	}

	public override ValMap GetMap() {
		if (map == null) {
			base.GetMap();
			map["color"] = new ValString(ColorUtils.ToHexString(textColor));
			map["backColor"] = new ValString(ColorUtils.ToHexString(backColor));
			map["delimiter"] = new ValString(delimiter);
			NoteCursor();
		}
		return map;
	}

	public override DisplayManager.Mode GetMode() {
		return DisplayManager.Mode.Text;
	}

	protected override bool OverrideAssignment(string key, Value value) {
		switch (key) {
		case "color": textColor = ColorUtils.ToColor(value.ToString()); break;
		case "backColor": backColor = ColorUtils.ToColor(value.ToString()); break;
		case "delimiter": delimiter = value == null ? "" : value.ToString(); break;
		case "row": SetCursor(value.IntValue(), curCol); return true;
		case "column": SetCursor(curRow, value.IntValue()); return true;
		}
		return false;
	}
	#endregion
}
