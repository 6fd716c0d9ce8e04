using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

// This component makes sure that its game object remains selected as long as
// we haven't explicitly selected something else (and that something else isn't an input field)
public class Reselector : MonoBehaviour
{
	public Selectable[] allowedOthers;

	protected void Update()
	{
		GameObject selected = EventSystem.current.currentSelectedGameObject;
		// Input fields and the listed Selectables may keep focus; anything else, including
		// nothing, gives focus back to this object.
		if (selected == gameObject) return;

		// allow input fields to be selected
		if (selected != null && selected.GetComponent<TMP_InputField>() != null) return;

		// allow explicit other items to be selected
		foreach (var item in allowedOthers) {
			if (selected == item.gameObject) return;
		}

		EventSystem.current.SetSelectedGameObject(gameObject);
	}
}
