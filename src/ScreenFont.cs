using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A component that holds a static image font.
/// </summary>
/// <remarks>
/// NOTE: the static image should be readable. Make sure "Read/Write Enabled" is checked for the
/// static image in the inspector, after it's imported.
/// 
/// NOTE: we require the font texture to be 16x16 characters, since that's all we need for CP437.
/// The more normal sort of font layout would be that a font with 128 characters would be
/// 8 images wide and 16 images high.
/// </remarks>
public class ScreenFont : MonoBehaviour
{
	/// <summary>
	/// The static image containing all 256 characters laid out in a square 16x16 array, in CP437
	/// order.
	/// </summary>
	public Texture2D fontTexture;

	/// <summary>
	/// Width in pixels of individual characters.
	/// </summary>
	public int charWidth { get { return fontTexture.width / 16; } }

	/// <summary>
	/// Height in pixels of individual characters.
	/// </summary>
	public int charHeight { get { return fontTexture.height / 16; } }
	
	/// <summary>
	/// Space in pixels between one character and the next, when a line of text is printed. Lower
	/// this to make tighter text.
	/// </summary>
	public int kerning = 2;

	/// <summary>
	/// The cache is keyed by the code that was requested, not by the remapped slot. Two codes that
	/// share a tile (for example, unknown symbols that all become §) each get their own sprite
	/// object.
	/// </summary>
	private Dictionary<int, Sprite> asciiSpriteMap = new Dictionary<int, Sprite>();

	/// <summary>
	/// Gets the (pixel-space) coordinates in 'fontTexture' that hold the given character.
	/// </summary>
	/// <returns>The position and size of the character in the texture.</returns>
	public Rect GetCharBoundsInTexture(int unicode)
	{
		// Integer division happens before the conversion to float, so any pixels left over past a
		// multiple of 16 are ignored. This matches charWidth and charHeight.
		float w = fontTexture.width / 16;
		float h = fontTexture.height / 16;
		// Remap some unicode characters to their corresponding extended CP437 chars.
		switch (unicode) {
		// These Latin-1 codes have no remap and keep their own slot numbers, so the fallback to §
		// is skipped for them.
		case 161: case 169: case 172: case 174: case 176: case 181: break;	// kept at their own codes
		case 57856: unicode = 130; break;
		case 57857: unicode = 131; break;
		case 9744: unicode = 132; break;
		case 9745: unicode = 133; break;
		case 9746: unicode = 134; break;
		case 8230: unicode = 135; break;	// "…"
		case 9824: unicode = 136; break;	// Spade symbol
		case 9827: unicode = 137; break;	// Club symbol
		case 9829: unicode = 138; break;	// Heart symbol
		case 9830: unicode = 139; break;	// Diamond symbol
		case 57872: unicode = 140; break;	// UnicodePageCounterLeft
		case 57873: unicode = 141; break;	// UnicodePageCounterRight
		case 57874: unicode = 142; break;	// UnicodePageLockLeft
		case 57875: unicode = 143; break;	// UnicodePageLockRight
		case 9856: unicode = 144; break;	// UnicodeArrowButtonSingleLeftDown
		case 9857: unicode = 145; break;	// UnicodeArrowButtonSingleRightDown
		case 9858: unicode = 146; break;	// UnicodeArrowButtonSingleUpDown
		case 9859: unicode = 147; break;	// UnicodeArrowButtonSingleDownDown
		case 9860: unicode = 148; break;	// UnicodeArrowButtonDoubleLeftDown
		case 9861: unicode = 149; break;	// UnicodeArrowButtonDoubleRightDown
		case 57888: unicode = 150; break;
		case 8226: unicode = 158; break;	// Bullet (•)
		case 960: unicode = 159; break;		// Greek pi (π)
		case 964: unicode = 160; break;		// Greek small tau (τ)
		case 8592: unicode = 17; break;		// Left arrow (←)
		case 8593: unicode = 19; break;		// Up arrow (↑)
		case 8594: unicode = 18; break;		// Right arrow (→)
		case 8595: unicode = 20; break;		// Down arrow (↓)
		default:
			// Plain ASCII and codes 191-255 are used as their own tile slots. Any other code,
			// including negatives and codes above 255, is drawn as the § tile, so the row index
			// always stays within 0-15.
			if (unicode <= 127 || (unicode >= 191 && unicode <= 255)) break;
			unicode = 21;	// §
			break;
		}
		int baseIdx = unicode / 16;
		int offsetIdx = unicode % 16;
		// Row 0 of the sheet is at the top of the image, but texture rows count up from the
		// bottom, so flip the Y. For example, with a 256-pixel-high sheet (h = 16), code 65 is in
		// row 4, column 1, so y = 256 - 5*16 = 176 and x = 16.
		return new Rect(offsetIdx * w, fontTexture.height - (baseIdx+1) * h, w, h);
	}
	
	/// <summary>
	/// Get a sprite for the given unicode character code.
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="unicode">Unicode character.</param>
	public Sprite GetSprite (int unicode) {
		Sprite outSprite = null;
		if (asciiSpriteMap.TryGetValue(unicode, out outSprite)) {
			return outSprite;		// found a sprite we'd already looked up
		}

		// Otherwise, that sprite doesn't exist; so look up the image for it.
		Rect r = GetCharBoundsInTexture(unicode);
		// The pivot is at the bottom-left and there are 100 pixels per unit. The call reads from
		// the texture, so the texture must be readable.
		outSprite = Sprite.Create(fontTexture, r, Vector2.zero,
			100, 0, SpriteMeshType.FullRect, Vector4.zero);

		// Because the sprite is cached, each code is only created once for as long as this
		// component exists.
		asciiSpriteMap[unicode] = outSprite;
		return outSprite;
	}
}
