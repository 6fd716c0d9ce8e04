// Skeleton: declarations only, filled in by later work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Miniscript;

public class DisplayBase : UnityEngine.MonoBehaviour {
	public int layerNum;
	protected ValMap map;
	public virtual void Init() { throw new System.NotImplementedException(); }
	public virtual void SetLayer(int newLayerNum) { throw new System.NotImplementedException(); }
	public virtual ValMap GetMap() { throw new System.NotImplementedException(); }
	public void SetMap(ValMap map) { throw new System.NotImplementedException(); }
	public virtual ValMap GetClass() { throw new System.NotImplementedException(); }
	protected virtual void FillOutMap() { throw new System.NotImplementedException(); }
	public virtual DisplayManager.Mode GetMode() { throw new System.NotImplementedException(); }
	protected virtual bool OverrideAssignment(string key, Value value) { throw new System.NotImplementedException(); }
}
