using UnityEngine;
using Miniscript;

public class UnitTestRunner : MonoBehaviour {

	// Use this for initialization
	protected void Start () {
		// Runs the MiniScript unit tests once when this component starts.
		UnitTest.Run();
	}
}
