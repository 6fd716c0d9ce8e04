using UnityEngine;

/// <summary>
/// Callbacks that receive each ValWrapper when it is added or removed.
/// </summary>
public interface ValWrapperNotificationReceiver
{
	void WrapperAdded(ValWrapper wrapper);
	void WrapperRemoved(ValWrapper wrapper);
}
