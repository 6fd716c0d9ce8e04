// Stands in for the GRFON library: reads and writes GRFON text (key: value lines, { } collections).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GRFON {

/// <summary>Where serialized lines go.</summary>
public abstract class GrfonOutput {
	public abstract void WriteLine(string line);
	public abstract int LineCount { get; }
}

/// <summary>Collects serialized lines in memory.</summary>
public class GrfonBufferOutput : GrfonOutput {
	public List<string> Lines { get; } = new List<string>();
	public override void WriteLine(string line) { Lines.Add(line); }
	public override int LineCount => Lines.Count;
	public string Text(string lineDelimiter = "\n") { return string.Join(lineDelimiter, Lines); }
}

/// <summary>Source text for a GrfonDeserializer.</summary>
public abstract class GrfonInput {
	public abstract string ReadAll();
}

public class GrfonStringInput : GrfonInput {
	string text;
	public GrfonStringInput(string text) { this.text = text; }
	public override string ReadAll() { return text; }
}

/// <summary>A value or a collection; lineNum is its 1-based line in the text it was read from or last written to.</summary>
public abstract class GrfonNode {
	public int lineNum;
	public abstract void SerializeTo(GrfonOutput output, bool isDocument = true, bool compact = false);
	public static implicit operator GrfonNode(string value) { return new GrfonValue(value); }

	/// <summary>Backslash-escapes what would otherwise end or split the text (':' only in bare entries, the
	/// second '/' of "//").</summary>
	internal static string Escape(string s, bool bare) {
		var sb = new StringBuilder();
		for (int i = 0; i < s.Length; i++) {
			char c = s[i];
			if ("\\;{}".IndexOf(c) >= 0 || (bare && c == ':') || (c == '/' && i > 0 && s[i-1] == '/')) sb.Append('\\');
			sb.Append(c);
		}
		return sb.ToString();
	}
}

/// <summary>A leaf: one string (numbers are kept as their text).</summary>
public class GrfonValue : GrfonNode {
	public string value;
	public GrfonValue(string value) { this.value = value; }
	public GrfonValue(float number, string format = "G") { value = number.ToString(format, CultureInfo.InvariantCulture); }
	public GrfonValue(List<float> numbers) {
		value = string.Join(" ", numbers.Select(n => n.ToString(CultureInfo.InvariantCulture)));
	}
	public override string ToString() { return value; }
	public override void SerializeTo(GrfonOutput output, bool isDocument = true, bool compact = false) {
		output.WriteLine(Escape(value, true));
		lineNum = output.LineCount;
	}
}

/// <summary>Keyed entries (written sorted by key) followed by list entries (in order).</summary>
public class GrfonCollection : GrfonNode {
	public readonly Dictionary<string, GrfonNode> map = new Dictionary<string, GrfonNode>();
	public readonly List<GrfonNode> list = new List<GrfonNode>();

	public GrfonCollection() { }
	public GrfonNode this[string key] {
		get { GrfonNode n; return map.TryGetValue(key, out n) ? n : null; }
		set { map[key] = value; }
	}
	public GrfonNode this[int index] { get => list[index]; set => list[index] = value; }
	public void Add(GrfonNode item) { list.Add(item); }

	/// <summary>The entry at key read as a number (scientific notation allowed), truncated to an int.</summary>
	public int GetInt(string key, int defaultValue = 0) {
		double d;
		var n = this[key] as GrfonValue;
		if (n == null || !double.TryParse(n.value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return defaultValue;
		return (int)d;
	}

	IEnumerable<KeyValuePair<string, GrfonNode>> Entries() {
		foreach (var k in map.Keys.OrderBy(k => k, StringComparer.Ordinal)) yield return new KeyValuePair<string, GrfonNode>(k, map[k]);
		foreach (var n in list) yield return new KeyValuePair<string, GrfonNode>(null, n);
	}

	static string Head(string key) { return key == null ? "" : Escape(key, true) + ": "; }

	string Inline() {
		return string.Join("; ", Entries().Select(e => Head(e.Key) + (e.Value is GrfonCollection c
			? "{" + c.Inline() + "}" : Escape(e.Value.ToString(), e.Key == null))));
	}

	void WriteBody(GrfonOutput output, string indent) {
		foreach (var e in Entries()) {
			var c = e.Value as GrfonCollection;
			output.WriteLine(indent + Head(e.Key) + (c == null ? Escape(e.Value.ToString(), e.Key == null) : "{"));
			e.Value.lineNum = output.LineCount;
			if (c == null) continue;
			c.WriteBody(output, indent + "\t");
			output.WriteLine(indent + "}");
		}
	}

	/// <summary>A document is written without its own braces; compact puts it all on one line.</summary>
	public override void SerializeTo(GrfonOutput output, bool isDocument = true, bool compact = false) {
		if (compact) {
			output.WriteLine(isDocument ? Inline() : "{" + Inline() + "}");
			lineNum = output.LineCount;
			return;
		}
		if (!isDocument) {
			output.WriteLine("{");
			lineNum = output.LineCount;
		}
		WriteBody(output, isDocument ? "" : "\t");
		if (!isDocument) output.WriteLine("}");
	}
}

/// <summary>Reads GRFON text into a GrfonCollection. Entries end at a newline or ';'; "//" starts a
/// comment; '\' makes the next character literal. Throws FormatException naming the line of an error.</summary>
public class GrfonDeserializer {
	string s;
	int pos, line;

	public GrfonDeserializer(GrfonInput input) { s = input.ReadAll() ?? ""; }

	public GrfonNode Parse() {
		pos = 0;
		line = 1;
		return ParseCollection(false);
	}

	char Peek => pos < s.Length ? s[pos] : '\0';
	bool AtComment => Peek == '/' && pos + 1 < s.Length && s[pos+1] == '/';

	void Fail(string msg) { throw new FormatException("GRFON line " + line + ": " + msg); }

	/// <summary>Skips blanks and comments, and separators (newlines and ';') too if asked.</summary>
	void SkipSpace(bool separatorsToo) {
		while (pos < s.Length) {
			if (AtComment) {
				while (pos < s.Length && s[pos] != '\n') pos++;
				continue;
			}
			char c = s[pos];
			if (c == '\n' || c == ';') {
				if (!separatorsToo) return;
				if (c == '\n') line++;
			} else if (!char.IsWhiteSpace(c)) return;
			pos++;
		}
	}

	/// <summary>Text up to an unescaped separator, brace, comment (or ':' if asked), trimmed except
	/// for escaped characters.</summary>
	string ReadText(bool stopAtColon) {
		var sb = new StringBuilder();
		int keep = 0;
		while (pos < s.Length && !AtComment) {
			char c = s[pos];
			if (c == '\n' || c == ';' || c == '{' || c == '}' || (stopAtColon && c == ':')) break;
			if (c == '\\' && pos + 1 < s.Length && s[pos+1] != '\n') {
				sb.Append(s[++pos]);
				keep = sb.Length;
			} else sb.Append(c);
			pos++;
		}
		int end = sb.Length;
		while (end > keep && char.IsWhiteSpace(sb[end-1])) end--;
		return sb.ToString(0, end).TrimStart();
	}

	GrfonCollection ParseCollection(bool inBraces) {
		var result = new GrfonCollection();
		result.lineNum = line;
		while (true) {
			SkipSpace(true);
			if (pos >= s.Length) {
				if (inBraces) Fail("missing '}'");
				return result;
			}
			if (Peek == '}') {
				if (!inBraces) Fail("unexpected '}'");
				pos++;
				return result;
			}
			int entryLine = line;
			string text = Peek == '{' ? null : ReadText(true);
			GrfonNode node;
			if (Peek == ':') {
				if (text == "") Fail("missing key before ':'");
				pos++;
				SkipSpace(false);
				result[text] = node = ReadNode();
			} else {
				if (text != null && Peek == '{') Fail("unexpected '{'");
				result.Add(node = text == null ? ReadNode() : new GrfonValue(text));
			}
			node.lineNum = entryLine;
			SkipSpace(false);
			if (pos < s.Length && Peek != '\n' && Peek != ';' && Peek != '}') Fail("unexpected '" + Peek + "'");
		}
	}

	/// <summary>A value or, at '{', a collection.</summary>
	GrfonNode ReadNode() {
		if (Peek == '{') {
			pos++;
			return ParseCollection(true);
		}
		var text = ReadText(false);
		if (Peek == '{') Fail("unexpected '{'");
		return new GrfonValue(text);
	}
}
}
