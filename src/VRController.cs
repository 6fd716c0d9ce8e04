using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

/// <summary>
/// Wraps the XR input device at one hand node so touch controls can send it haptic pulses. The
/// device is looked up once in Start, so a controller connected later is not picked up.
/// </summary>
public class VRController : MonoBehaviour
{
	public XRNode node = XRNode.LeftHand;

	InputDevice inputDevice;

	protected void Start()
	{
		FindDevice();
	}

	protected void FindDevice()
	{
		List<InputDevice> devices = new List<InputDevice>();

		// parameters mean to get input *at* node, select what is available, and put into the device list
		InputDevices.GetDevicesAtXRNode(node, devices);

		//If this fails, then no device was found and we'll have to try again at a later time.
		if (devices.Count > 1)
			Debug.Log(string.Format("Found more than one device for {0}!", node));
		if (devices.Count > 0)
		{
			inputDevice = devices[0];
			Debug.Log(string.Format("Device name '{0}' with role '{1}'", inputDevice.name, inputDevice.role.ToString()));
		}
		else
		{
			Debug.Log(string.Format("No device found for {0}", node));
		}
	}

	public void BuzzHaptics(float amplitude = 0.5f, float duration = 0.5f)
	{
		// 0 is default channel
		uint channel = 0;
		// If no device was found at Start, inputDevice stays at its default value and this pulse
		// goes nowhere.
		inputDevice.SendHapticImpulse(channel, amplitude, duration);
	}
}
