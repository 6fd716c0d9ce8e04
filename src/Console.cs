// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public class Console : UnityEngine.MonoBehaviour {
	public TextDisplay display;
	public Queue<char> keyBuffer;
	public Func<bool> controlCHandler;
	public Func<string, string> autocompCallback;
	public void StartInput() { throw new System.NotImplementedException(); }
	public void AbortInput() { throw new System.NotImplementedException(); }
	public bool InputInProgress() { throw new System.NotImplementedException(); }
	public void TypeInput(string s) { throw new System.NotImplementedException(); }
}
