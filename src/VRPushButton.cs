/*
 * Drives a push button from tracked fingertips: each Update tests every fingertip against a hover
 * box and a push box and moves between Idle, Highlighted and Pressed. EnterState runs each
 * transition's effects once. It tints the child renderer through a property block, sinks it 0.01
 * units when pressed and buzzes the controller above curFinger. Pressing only logs the button
 * name; no other action is taken here.
 */
using UnityEngine;

public class VRPushButton : MonoBehaviour
{
	public BoxCollider hoverArea, pushArea;
	public Color highlightColor = new Color(.8f, .8f, 1);

	new private Renderer renderer;
	private MaterialPropertyBlock matProps;

	private enum State
	{
		Idle,
		Highlighted,
		Pressed,
	}

	private State state;
	private Transform curFinger;

	protected void Awake()
	{
		renderer = GetComponentInChildren<Renderer>();
		matProps = new MaterialPropertyBlock();
		// Setting white up front gives the tint a known starting colour, and the property block
		// avoids creating a per-object material copy.
		matProps.SetColor("_Color", Color.white);
		renderer.SetPropertyBlock(matProps);
	}

	private bool AnyInHoverArea()
	{
		foreach (Transform finger in GlobalRefs.instance.fingerTips)
		{
			if (ColliderUtils.ContainsPoint(hoverArea, finger.position))
			{
				curFinger = finger;
				return true;
			}
		}
		return false;
	}

	private bool AnyInPushArea()
	{
		foreach (Transform finger in GlobalRefs.instance.fingerTips)
		{
			if (ColliderUtils.ContainsPoint(pushArea, finger.position))
			{
				curFinger = finger;
				return true;
			}
		}
		return false;
	}

	protected void Update()
	{
		curFinger = null;
		switch (state)
		{
			case State.Idle:
				if (AnyInHoverArea())
				{
					EnterState(State.Highlighted);
				}
				break;
			case State.Highlighted:
				if (AnyInPushArea())
				{
					EnterState(State.Pressed);
				}
				else if (!AnyInHoverArea())
				{
					EnterState(State.Idle);
				}
				break;
			case State.Pressed:
				// Staying inside the push box keeps the button pressed, so one touch produces one
				// press log.
				if (!AnyInPushArea())
				{
					if (AnyInHoverArea())
					{
						EnterState(State.Highlighted);
					}
					else
					{
						EnterState(State.Idle);
					}
				}
				break;
		}
	}

	private void EnterState(State newState)
	{
		if (newState == state)
			return;

		switch (newState)
		{
			case State.Idle:
				Unhighlight();
				Unpress();
				break;

			case State.Highlighted:
				Highlight();
				Unpress();
				BuzzHaptics(.1f, 0.05f);
				break;

			case State.Pressed:
				Highlight();
				Press();
				// This buzz is stronger and longer than the highlight buzz, which marks the press.
				BuzzHaptics(.2f, 0.1f);
				Debug.Log("VRButton " + gameObject.name + " pressed!", gameObject);
				break;
		}
		state = newState;
	}

	[ContextMenu("Highlight")]
	private void Highlight()
	{
		matProps.SetColor("_Color", highlightColor);
		renderer.SetPropertyBlock(matProps);
	}

	[ContextMenu("Unhighlight")]
	private void Unhighlight()
	{
		matProps.SetColor("_Color", Color.white);
		renderer.SetPropertyBlock(matProps);
	}

	private void Press()
	{
		renderer.transform.localPosition = new Vector3(0, -0.01f, 0);
	}

	private void Unpress()
	{
		renderer.transform.localPosition = Vector3.zero;
	}

	private void BuzzHaptics(float amplitude, float duration)
	{
		VRController controller = null;
		// curFinger is null when no finger matched this frame, and then nothing buzzes.
		if (curFinger != null)
		{
			controller = curFinger.GetComponentInParent<VRController>();
		}
		if (controller != null)
		{
			controller.BuzzHaptics(amplitude, duration);
		}
	}
}
