/*
 * Delegate signatures for input from outside the keyboard: a received key, a press's begin,
 * change, end or cancel, and press force.
 */
using UnityEngine;

public delegate void ExternalInputDidReceiveKey(KeyCode receivedKey);
public delegate void ExternalInputDidBeginPressForKey(KeyCode pressedKey);
public delegate void ExternalInputDidChangePressForKey(KeyCode changedKey);
public delegate void ExternalInputDidEndPressForKey(KeyCode releasedKey);
public delegate void ExternalInputDidCancelPressForKey(KeyCode cancelledKey);
public delegate void ExternalInputDidReceiveForceValue(float keyPressForce);
