using System;
using System.IO;
using GRFON;
using Miniscript;
using UnityEngine;
using Xunit;

public class BootOptionsTests {
	static string Serialize(GrfonNode node, bool compact = false) {
		var output = new GrfonBufferOutput();
		node.SerializeTo(output, true, compact);
		return output.Text("\n");
	}

	[Fact]
	public void GrfonParsesAndWritesCollections() {
		var root = new GrfonDeserializer(new GrfonStringInput(
			"7 // seven\nb: {x; y}\na: 1; c: a\\;b // note\n{p: q}\n  url: a/\\/b:c ")).Parse() as GrfonCollection;
		Assert.Equal(3, root["a"].lineNum);
		Assert.Equal(5, root["url"].lineNum);
		Assert.Equal("a: 1\nb: {\n\tx\n\ty\n}\nc: a\\;b\nurl: a/\\/b:c\n7\n{\n\tp: q\n}", Serialize(root));
		Assert.Equal("a: 1; b: {x; y}; c: a\\;b; url: a/\\/b:c; 7; {p: q}", Serialize(root, true));
		Assert.Equal("a;b", root["c"].ToString());
		Assert.Equal("y", ((GrfonCollection)root["b"])[1].ToString());
	}

	[Fact]
	public void MalformedGrfonLineIsReportedWithItsNumber() {
		foreach (var (text, line) in new[] { ("a: 1\n\n: 2", 3), ("a: 1\nb }", 2), ("a: {x\ny", 2), ("a: b {c}", 1) }) {
			var e = Assert.Throws<FormatException>(() => new GrfonDeserializer(new GrfonStringInput(text)).Parse());
			Assert.StartsWith("GRFON line " + line + ":", e.Message);
		}
	}

}
