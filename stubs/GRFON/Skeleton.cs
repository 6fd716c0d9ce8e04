// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

namespace GRFON {
public abstract class GrfonOutput {
}
public class GrfonBufferOutput : GRFON.GrfonOutput {
	public List<string> Lines { get; }
	public string Text(string lineDelimiter = "\n") { throw new System.NotImplementedException(); }
}
public abstract class GrfonInput {
}
public class GrfonStringInput : GRFON.GrfonInput {
	public GrfonStringInput(string text) { }
}
public abstract class GrfonNode {
	public int lineNum;
	public abstract void SerializeTo(GrfonOutput output, bool isDocument = true, bool compact = false);
	public static implicit operator GrfonNode(string value) { throw new System.NotImplementedException(); }
}
public class GrfonValue : GRFON.GrfonNode {
	public GrfonValue(string value) { }
	public GrfonValue(float number, string format = "G") { }
	public GrfonValue(List<float> numbers) { }
	public override void SerializeTo(GrfonOutput output, bool isDocument = true, bool compact = false) { throw new System.NotImplementedException(); }
}
public class GrfonCollection : GRFON.GrfonNode {
	public GrfonCollection() { }
	public GrfonNode this[string key] { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
	public GrfonNode this[int index] { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
	public void Add(GrfonNode item) { throw new System.NotImplementedException(); }
	public int GetInt(string key, int defaultValue = 0) { throw new System.NotImplementedException(); }
	public override void SerializeTo(GrfonOutput output, bool isDocument = true, bool compact = false) { throw new System.NotImplementedException(); }
}
public class GrfonDeserializer {
	public GrfonDeserializer(GrfonInput input) { }
	public GrfonNode Parse() { throw new System.NotImplementedException(); }
}
}
