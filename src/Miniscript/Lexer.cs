/*
 * Turns source text into a list of tokens in one left-to-right pass, tracking the current line and
 * whether whitespace came right before each token. Comments run from // to the end of the line and
 * are dropped. Newlines and semicolons both become end-of-line tokens. The list always ends with
 * one end-of-input token. Bad numbers, unclosed strings and unknown characters throw a
 * CompilerException tagged with errorContext and the current line.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Miniscript {

/// <summary>A token: kind n(umber), s(tring), i(dentifier), k(eyword), o(perator), l (end of line or ;), e (end of input).</summary>
public class Token {
	public char kind;
	public string text;
	/// <summary>
	/// Parsed value, set only for number tokens.
	/// </summary>
	public double num;
	public int line;
	/// <summary>
	/// The parser reads this to tell `f [1]` (arguments) from `f[1]` (index), and `f -1` from `f -
	/// 1`.
	/// </summary>
	public bool space;		// whitespace right before it

	public string Describe() {
		return kind == 'l' ? "end of line" : kind == 'e' ? "end of input" : kind == 's' ? "\"" + text + "\"" : "'" + text + "'";
	}
}

/// <summary>Splits source text into tokens.</summary>
public static class Lexer {
	static readonly HashSet<string> keywords = new HashSet<string> {
		"if", "then", "else", "end", "while", "for", "in", "break", "continue", "return", "function",
		"and", "or", "not", "isa", "new", "null", "true", "false" };
	const string twoCharOps = "== != <= >= += -= *= /= %= ^=";
	const string oneCharOps = "+-*/%^=<>()[]{},:.@";

	public static List<Token> Lex(string s, string errorContext) {
		var list = new List<Token>();
		int i = 0, line = 1;
		bool space = false;
		while (i < s.Length) {
			char c = s[i];
			// Carriage returns count as spaces, so CRLF line ends still produce exactly one
			// end-of-line token per line.
			if (c == ' ' || c == '\t' || c == '\r') { i++; space = true; continue; }
			// The newline itself is left unconsumed, so a comment still ends its line with an
			// end-of-line token.
			if (c == '/' && i + 1 < s.Length && s[i + 1] == '/') {
				while (i < s.Length && s[i] != '\n') i++;
				continue;
			}
			var t = new Token { line = line, space = space };
			space = false;
			int start = i;
			if (c == '\n' || c == ';') {
				t.kind = 'l';
				if (c == '\n') line++;
				i++;
			} else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1]))) {
				while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
				if (i < s.Length && (s[i] == 'e' || s[i] == 'E')) {
					i++;
					if (i < s.Length && (s[i] == '+' || s[i] == '-')) i++;
					while (i < s.Length && char.IsDigit(s[i])) i++;
				}
				t.kind = 'n';
				t.text = s.Substring(start, i - start);
				if (!double.TryParse(t.text, NumberStyles.Float, CultureInfo.InvariantCulture, out t.num)) {
					throw new CompilerException("invalid number '" + t.text + "'", new SourceLoc(errorContext, line));
				}
			} else if (char.IsLetter(c) || c == '_' || c > 127) {
				while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] > 127)) i++;
				t.text = s.Substring(start, i - start);
				t.kind = keywords.Contains(t.text) ? 'k' : 'i';
			} else if (c == '"') {
				var sb = new StringBuilder();
				i++;
				while (true) {
					// Strings can't span lines: reaching a newline or the end of input before the
					// closing quote is an error.
					if (i >= s.Length || s[i] == '\n') throw new CompilerException("missing closing quote (\")", new SourceLoc(errorContext, line));
					if (s[i] == '"') {
						// A doubled quote inside a string stands for one literal quote character,
						// e.g. "a""b" gives a"b.
						if (i + 1 < s.Length && s[i + 1] == '"') { sb.Append('"'); i += 2; continue; }
						i++;
						break;
					}
					sb.Append(s[i++]);
				}
				t.kind = 's';
				t.text = sb.ToString();
			} else {
				t.kind = 'o';
				// twoCharOps is space-separated, so substrings like "= " also occur in it;
				// requiring the second character to be '=' keeps only real pairs such as "+=" or
				// "==".
				if (i + 1 < s.Length && twoCharOps.Contains(s.Substring(i, 2)) && s[i + 1] == '=') {
					t.text = s.Substring(i, 2);
					i += 2;
				} else if (oneCharOps.IndexOf(c) >= 0) {
					t.text = c.ToString();
					i++;
				} else {
					throw new CompilerException("invalid character '" + c + "'", new SourceLoc(errorContext, line));
				}
			}
			list.Add(t);
		}
		// The end token carries the last line number, so errors at end of input point to the final
		// line.
		list.Add(new Token { kind = 'e', line = line, space = space });
		return list;
	}
}

}
