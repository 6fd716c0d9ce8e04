/*
 * Turns a keyboard key into a finger-driven button: each Update polls every tracked fingertip
 * against a hover box and a push box. The key steps through Idle, Highlighted, Pressed and, for
 * modifier keys, Stuck. EnterState applies the visual, haptic and keyboard effects of each
 * transition once. curFinger, set by the area checks, picks the controller to buzz. A modifier
 * released within half a second of its press latches until it is pushed again or released by the
 * keyboard.
 */
using UnityEngine;

public class VRKeyboardKey : VirtualKeyboardKey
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
		Stuck,
	}

	private State state;
	private Transform curFinger;

	protected void Awake()
	{
		renderer = GetComponentInChildren<Renderer>();
		matProps = new MaterialPropertyBlock();
		matProps.SetColor("_Color", Color.white);
		renderer.SetPropertyBlock(matProps);
		if (keyboard == null)
		{
			keyboard = GetComponentInParent<VirtualKeyboard>();
		}
	}

	private bool AnyInHoverArea()
	{
		// The first fingertip found inside wins and becomes curFinger; Update clears it each
		// frame, so haptics only target a finger seen this frame.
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
				if (!AnyInPushArea())
				{
					// Press at t=10 and release at 10.3 and the key latches. Pushing again at 12
					// keeps downTime at 10, so releasing at 12.2 (2.2 s later) unlatches to
					// Highlighted or Idle.
					if (isModifierKey && Time.time - downTime < .5f)
					{
						EnterState(State.Stuck);
					}
					else if (AnyInHoverArea())
					{
						EnterState(State.Highlighted);
					}
					else
					{
						EnterState(State.Idle);
					}
				}
				break;
			case State.Stuck:
				if (AnyInPushArea())
				{
					EnterState(State.Pressed);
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
				isPressed = false;
				Unhighlight();
				ShowPressed();
				break;

			case State.Highlighted:
				isPressed = false;
				Highlight();
				ShowPressed();
				BuzzHaptics(.1f, 0.05f);
				break;

			case State.Pressed:
				isPressed = true;
				releasable = false;
				// Re-pressing a stuck key keeps the original downTime, so the next release is
				// measured from the first press.
				if (state != State.Stuck)
				{
					downTime = Time.time;
				}
				Highlight();
				ShowPressed();
				Apply();
				// Runs after Apply, so Apply sees the modifiers before the keyboard releases them.
				if (!isModifierKey)
				{
					keyboard.ReleaseModifiers();
				}
				break;
				
			// ShowPressed is not called here, so the key stays visually sunk and highlighted while
			// latched.
			case State.Stuck:
				isPressed = true;
				releasable = true;
				break;
		}
		state = newState;
	}

	public override void ReleaseAsModifier()
	{
		if (state != State.Idle)
		{
			EnterState(State.Idle);
		}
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

	protected override void ShowPressed()
	{
		if (isPressed)
		{
			renderer.transform.localPosition = new Vector3(0, -0.01f, 0);
			BuzzHaptics(.1f, 0.05f);
		}
		else
		{
			renderer.transform.localPosition = Vector3.zero;
		}
		base.ShowPressed();
	}

	private void BuzzHaptics(float amplitude, float duration)
	{
		VRController controller = null;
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
