/*
 * Runs GRFON serializer and parser checks once at Start, reporting mismatches through
 * Debug.LogError rather than by throwing, so every check runs even after one fails. It builds a
 * collection of keyed values, unkeyed list entries and a nested collection, serializes it and
 * compares the text. It then parses multi-line text with comments and nested braces, and one-line
 * key/value text with ';' separators and an escaped semicolon, reading values back and comparing
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using GRFON;

public class GrfonTests : MonoBehaviour
{
	// This test generates a sample that looks like this:

	// foo: bar
	// baz: bamf
	// attributes: {
	//   eyes: blue
	//   hair: brown
	//   height: 156
	//   measurements: 36 24 35
	// }

	void Start()
	{
		Debug.Log("=========== GRFON Tests ===========");
		GrfonCollection root = new GrfonCollection();
		root["foo"] = new GrfonValue("bar");
		root["baz"] = new GrfonValue("bamf");
		// Add appends unkeyed entries; the expected output keeps them in insertion order after all
		// keyed entries.
		root.Add(new GrfonValue("list zero"));
		root.Add(new GrfonValue("list one"));
		root.Add(new GrfonValue("list two"));
		GrfonCollection attributes = new GrfonCollection();
		attributes["hair"] = new GrfonValue("brown");
		attributes["eyes"] = new GrfonValue("blue");
		attributes["height"] = new GrfonValue(156f);
		attributes["measurements"] = new GrfonValue(new List<float> { 36, 24, 35 });
		root["attributes"] = attributes;

		GrfonBufferOutput output = new GrfonBufferOutput();
		root.SerializeTo(output, true, false);
		// Keys come out alphabetically, not in insertion order (hair is set before eyes), nested
		// entries are tab-indented, and the joined text has no trailing newline.
		ErrorIfNotEqual(output.Text("\n"), 
			"attributes: {\n\teyes: blue\n\thair: brown\n\theight: 156\n\tmeasurements: 36 24 35\n}\n" +
			"baz: bamf\nfoo: bar\nlist zero\nlist one\nlist two"
		);

		// These line numbers are only logged, not checked.
		Debug.Log("baz line number: " + root["baz"].lineNum);
		Debug.Log("list(1) number: " + root[1].lineNum);

		Debug.Log("--------");
		GrfonDeserializer deserializer = new GrfonDeserializer(new GrfonStringInput(@"
				42

				// Blank lines and comments, no problem!
				test1: foo  // end-of-line comment
				test2: {
					bar
					baz
				}
				test3: {apple; strawberry; banana}
				test4: {one: 1; two: 2}"));
		GrfonNode parsed = deserializer.Parse();
		output = new GrfonBufferOutput();
		parsed.SerializeTo(output, true, false);

		// Test key/value style entries.
		deserializer = new GrfonDeserializer(new GrfonStringInput(@"// Testing a one-line key/value collection...
				one: 1; three: 3
				two: { twoA: 2a; twoB: 2b\;and done! }"));
		var c = deserializer.Parse() as GrfonCollection;
		ErrorIf(c == null);
		ErrorIfNotEqual(c["one"].ToString(), "1");
		ErrorIfNotEqual(c["three"].ToString(), "3");
		var c2 = c["two"] as GrfonCollection;
		ErrorIf(c2 == null);
		ErrorIfNotEqual(c2["twoA"].ToString(), "2a");
		// The backslash escapes the separator, so the value keeps the semicolon and the text after
		// it.
		ErrorIfNotEqual(c2["twoB"].ToString(), "2b;and done!");

		// Verify that scientific notation is parsed.
		c["bigNum"] = "50E6";
		int bigInt = c.GetInt("bigNum");
		// 50E6 is 50,000,000, which fits in an int, so the cast compares exactly.
		ErrorIf(bigInt != (int)50e+6);
	}

	/// <summary>
	/// Logs each buffered line in order, with an index starting at 0.
	/// </summary>
	private void Dump(GrfonBufferOutput buffer, bool includeLineNumbers=true)
	{
		int lineNum = 0;
		foreach (string line in buffer.Lines)
		{
			string lineNumText = "";
			if (includeLineNumbers) lineNumText = $"{lineNum:000}  ";
			Debug.Log(lineNumText + line);
			lineNum++;
		}
	}

	private void ErrorIf(bool condition)
	{
		if (condition) Debug.LogError("GRFON unit test failed.");
	}

	private void ErrorIfNotEqual(string actual, string expected)
	{
		if (actual != expected) Debug.LogError("GRFON unit test failed;\nexpected: " + expected + "\nactual: " + actual);
	}
}
