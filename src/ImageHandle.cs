using UnityEngine;

/// <summary>
/// What an Image map's _handle wraps: its texture, and the texture's pixels once drawImage has
/// read them (null when they must be read again).
/// </summary>
public class ImageHandle {
	public Texture2D texture2D;
	public Color32[] pixels;
}
