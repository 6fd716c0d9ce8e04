using System.Linq;
using UnityEngine;
using Xunit;

public class ReviewSpriteTests {
	const string tiles = "display(6).mode = displayMode.tile; td = display(6); td.extent = [2,2]; td.tileSet = Image.create(128,128)";

	[Fact]
	public void TileDisplayKeepsOwnKeysAndClearResetsTints() {
		// A key of the script's own is stored; clear resets tints, also after the mesh is rebuilt.
		Assert.Equal("[5, \"#FFFFFFFF\", \"#FFFFFFFF\"]", Script.Print("[td.foo, td.cellTint(1,1), td.cellTint(0,0)]", tiles,
			"td.foo = 5", "td.setCellTint 1,1,\"#FF0000\"", "td.clear", "td.setCellTint 0,0,\"#FFFFFF\"", "td.extent = [3,3]"));
	}

	[Fact]
	public void TileUVsFollowTheTileSetTileSize() {
		Player.Boot();
		Player.Run(tiles + "; td.setCell 0,0,1; td.tileSetTileSize = [64,32]\n");
		Player.Frames(1);
		var uv = Object.FindObjectOfType<TileDisplay>().GetComponent<MeshFilter>().mesh.uv;
		// cell (0,0) is the third quad; tile 1 is the top row's second tile, a quarter high
		Assert.Equal(new[] { new Vector2(1, 1), new Vector2(1, .75f), new Vector2(.5f, .75f), new Vector2(.5f, 1) }, uv.Skip(8).Take(4));
	}

	[Fact]
	public void EverySpriteOfARotatedImageIsRebuilt() {
		Player.Boot();
		Player.Run("display(4).mode = displayMode.sprite; img = Image.create(10,20); a = new Sprite; a.image = img; b = new Sprite; b.image = img; display(4).sprites = [a, b]\n");
		Player.Frames(2);
		Player.Run("img.rotate 90\n");
		Player.Frames(2);
		var sizes = Object.FindObjectsOfType<MMSprite>().Select(s => s.sprite.rect.width).ToArray();
		Assert.Equal(new float[] { 20, 20 }, sizes);
	}
}
