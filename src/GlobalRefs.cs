using UnityEngine;

// Set up references to global values, such as the Mesh Sprite material and fingertip transforms.
// Also provides a static 'instance' that can be used to access these object (assuming there
// there is exactly one instance in the scene.)
public class GlobalRefs : MonoBehaviour
{
	public Material meshSpriteMaterial;
	public Transform[] fingerTips;

	public Sprite keyCapUpSprite;
	public Sprite keyCapDownSprite;
	public Sprite keyShadowUpSprite;
	public Sprite keyShadowDownSprite;

	/// <summary>
	/// Set in Awake, so it stays null until a GlobalRefs has woken. If several exist, the last one
	/// to wake wins.
	/// </summary>
	public static GlobalRefs instance { get; private set; }

	protected void Awake()
	{
		instance = this;
	}
}
