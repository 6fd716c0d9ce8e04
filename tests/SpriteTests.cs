/*
 * Tests sprites, Bounds, the polygon and line helpers, and the tile display. Most checks run
 * script lines through Script.Print and compare an expression's printed value. Others run frames
 * and read the Unity objects the displays build, such as sprite renderers and tile mesh UVs, and
 * two facts call MathUtils directly.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SpriteTests {
	const string sprite = "display(4).mode = displayMode.sprite; sp = new Sprite; sp.image = Image.create(10,10); sp.x = 100; sp.y = 100";
	/// <summary>
	/// The bounds are 10 by 20. At scale 2 they become 20 by 40 around 100,100, so y 115 is inside
	/// and y 125 is outside.
	/// </summary>
	const string bounds = "sp.localBounds = new Bounds; sp.localBounds.width = 10; sp.localBounds.height = 20";
	const string square = "sq = [[0,0],[10,0],[10,10],[0,10]]";

	/// <summary>
	/// For overlaps, sp2 8 to the right overlaps 10-wide bounds. Bounds b reaches 50 + 46 = 96,
	/// past the sprite's left edge at 95. An image of 10 by 10 at 100,100 gives corners from 95 to
	/// 105.
	/// </summary>
	[Theory]
	[InlineData("[wb.x, wb.y, wb.width, wb.height, sp.contains(100,115), sp.contains(100,125)]", "[100, 100, 20, 40, 1, 0]",
		sprite, "sp.scale = 2", bounds, "wb = sp.worldBounds")]
	[InlineData("[sp.overlaps(sp2), sp.overlaps(b), sp.overlaps(far)]", "[1, 1, 0]", sprite, bounds,
		"sp2 = new Sprite; sp2.x = 108; sp2.y = 100; sp2.localBounds = sp.localBounds",
		"b = new Bounds; b.x = 50; b.y = 100; b.width = 92", "far = new Bounds; far.x = 300")]
	[InlineData("[sp.corners[0], sp.corners[2]]", "[[95, 95], [105, 105]]", sprite)]
	[InlineData("[sp.corners[0], sp.corners[2]]", "[[100, 100], [110, 120]]", sprite, "sp.setCorners [[100,100],[110,100],[110,120],[100,120]]")]
	[InlineData("[b.corners[1], b.contains(10,10), b.contains(60,60), b.overlapsLineSegment([0,-99],[0,99])]",
		"[[50, -50], 1, 0, 1]", "b = new Bounds")]
	[InlineData("[_pointInPoly([5,5], sq), _pointInPoly([15,5], sq), _pointInPoly([[15,5],[5,5]], sq)]", "[1, 0, 1]", square)]
	[InlineData("[_polyArea(sq), _polyPerimeter(sq)]", "[100, 40]", square)]
	[InlineData("_offsetPoly(sq, 1)", "[[1, 1], [9, 1], [9, 9], [1, 9]]", square)]
	[InlineData("_translatePoly(_rotatePoly([[1,0]], 90), 2, 3)", "[[2, 4]]")]
	[InlineData("[_proportionAlongLine([0,0],[10,0],[5,3]), _nearestPointOnLine([0,0],[10,0],[20,3])]", "[0.5, [20, 0]]")]
	[InlineData("_nearestPointOnLineSegment([0,0],[10,0],[20,3])", "[10, 0]")]
	[InlineData("[_lineIntersectProportion([0,0],[10,0],[2,-1],[2,1]), _lineIntersectProportion([0,0],[1,0],[0,1],[1,1])]", "[0.2, null]")]
	[InlineData("[_lineSegmentsIntersect([0,0],[10,10],[0,10],[10,0]), _lineSegmentsIntersect([0,0],[1,1],[5,0],[6,1])]", "[1, 0]")]
	[InlineData("_lineLineIntersection([0,0],[1,1],[0,10],[1,9])", "[5, 5]")]
	[InlineData("[t, td.cell(2,3), td.cell(5,6)]", "[[5, \"#FF0000FF\"], null, 7]",
		"display(6).mode = displayMode.tile; td = display(6); td.extent = [10,10]; td.tileSet = Image.create(128,128)",
		"td.cellSize = 32; td.setCell 2,3,5; td.setCellTint 2,3,\"#FF0000\"; t = [td.cell(2,3), td.cellTint(2,3)]; td.clear",
		"td.setCell [4,5], [6,7], 7")]
	public void SpriteAndGeometryJobs(string expr, string expected, params string[] lines) {
		Assert.Equal(expected, Script.Print(expr, lines));
	}

	[Fact]
	public void SpriteMovesWhenXIsAssigned() {
		Script.Print("sp.x", sprite, "sp.rotation = 30; sp.scale = 2; display(4).sprites.push sp", "sp.x = 200");
		Player.Frames(2);
		// The first renderer that has a sprite is the one for sp, which was pushed onto display 4.
		var rend = System.Array.Find(Object.FindObjectsOfType<MMSprite>(), s => s.sprite != null);
		Assert.Equal(200, rend.transform.localPosition.x);
		Assert.Equal(2, rend.transform.localScale.x);
		Assert.NotNull(rend.sprite);
	}

	[Fact]
	public void WorldBoundsFollowLocalBoundsChanges() {
		// The second wb reflects the changed width 5 and x 15, giving x 115. After localBounds is
		// replaced, worldBounds follows the new one, at width 20 doubled to 20 by scale? No:
		// unscaled, 20.
		Assert.Equal("[115, 5, 20]", Script.Print("[wb.x, wb.width, sp.worldBounds.width]", sprite, bounds,
			"wb = sp.worldBounds", "sp.localBounds.width = 5", "sp.localBounds.x = 15", "wb = sp.worldBounds",
			"sp.localBounds = new Bounds; sp.localBounds.width = 20"));
	}

	[Fact]
	public void RotatedBoxesOverlapOnlyWhereTheyMeet() {
		// The diamond reaches 5√2 ≈ 7.07 along each axis, while the box's nearest corner is at
		// 5.5,5.5. The diamond's edge x+y ≈ 7.07 stops short of that corner's 11. Moved to 10,0,
		// the box's left edge at 5 lies inside the diamond's 7.07, and the test checks both
		// directions.
		var diamond = new MathUtils.BoundingBox { halfSize = new Vector2d(5, 5), rotation = Mathf.PI / 4 };
		var box = new MathUtils.BoundingBox { center = new Vector2d(10.5, 10.5), halfSize = new Vector2d(5, 5) };
		Assert.False(diamond.Intersects(box));		// their axis-aligned extents overlap, they don't
		box.center = new Vector2d(10, 0);
		Assert.True(diamond.Intersects(box));
		Assert.True(box.Intersects(diamond));
	}

	[Fact]
	public void PointsOnAPolygonsEdgeAreInside() {
		var sq = new List<Vector2d> { new(0, 0), new(10, 0), new(10, 10), new(0, 10) };
		// Points exactly on an edge count as inside, and 0.01 past the edge does not.
		Assert.True(MathUtils.PointInPoly(new Vector2d(0, 5), sq));
		Assert.True(MathUtils.PointInPoly(new Vector2d(10, 5), sq));
		Assert.True(MathUtils.PointInPoly(new Vector2d(5, 10), sq));
		Assert.False(MathUtils.PointInPoly(new Vector2d(10.01, 5), sq));
	}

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
		// A 128 by 128 tile set cut into 64 by 32 tiles has 2 columns and 4 rows. Tile 1 therefore
		// spans u 0.5 to 1 and v 0.75 to 1.
		Player.Run(tiles + "; td.setCell 0,0,1; td.tileSetTileSize = [64,32]\n");
		Player.Frames(1);
		var uv = Object.FindObjectOfType<TileDisplay>().GetComponent<MeshFilter>().mesh.uv;
		// cell (0,0) is the third quad; tile 1 is the top row's second tile, a quarter high
		Assert.Equal(new[] { new Vector2(1, 1), new Vector2(1, .75f), new Vector2(.5f, .75f), new Vector2(.5f, 1) }, uv.Skip(8).Take(4));
	}

	[Fact]
	public void EverySpriteOfARotatedImageIsRebuilt() {
		Player.Boot();
		// Both sprites share one 10 by 20 image. After it rotates 90 degrees, each renderer's
		// sprite is expected to be 20 wide.
		Player.Run("display(4).mode = displayMode.sprite; img = Image.create(10,20); a = new Sprite; a.image = img; b = new Sprite; b.image = img; display(4).sprites = [a, b]\n");
		Player.Frames(2);
		Player.Run("img.rotate 90\n");
		Player.Frames(2);
		var sizes = Object.FindObjectsOfType<MMSprite>().Select(s => s.sprite.rect.width).ToArray();
		Assert.Equal(new float[] { 20, 20 }, sizes);
	}
}
