/*
 * Checks the pixel display's drawing by running script lines and comparing the printed value of an
 * expression with an expected row of text. Most cases first clear the screen to black, then draw,
 * then read pixels back as "#RRGGBBAA" strings. The facts that follow read the pixel display's
 * transform after scale or scroll changes, look for a drawPoly error message, and check that date
 * strings keep milliseconds.
 */
using UnityEngine;
using Xunit;

public class GraphicsTests {
	/// <summary>
	/// Most cases run this first, so that pixels left undrawn read as opaque black.
	/// </summary>
	const string black = "gfx.clear \"#000000\"";

	/// <summary>
	/// Each case gives an expression, the text its printed value must equal, and the script lines
	/// run before it, in order. For example, a line of width 5 along y 50 is expected to cover y 51
	/// but not y 54. Outside the display a pixel reads as "#00000000". A setPixel outside the
	/// display, or drawing an empty Image, must not stop the rest of its line, so the pixel at 0,0
	/// still turns red.
	/// </summary>
	[Theory]
	[InlineData("gfx.pixel(10,10)", "#FF0000FF", black, "gfx.setPixel 10,10,\"#FF0000\"")]
	[InlineData("[gfx.pixel(50,50), gfx.pixel(50,52)]", "[\"#FF0000FF\", \"#000000FF\"]", black, "gfx.line 0,50,100,50,\"#FF0000\"")]
	[InlineData("[gfx.pixel(50,51), gfx.pixel(50,54)]", "[\"#FF0000FF\", \"#000000FF\"]", black, "gfx.line 0,50,100,50,\"#FF0000\",5")]
	[InlineData("[gfx.pixel(10,15), gfx.pixel(15,15), gfx.pixel(45,45)]", "[\"#FFFFFFFF\", \"#000000FF\", \"#FFFFFFFF\"]",
		black, "gfx.drawRect 10,10,20,20", "gfx.fillRect 40,40,10,10")]
	[InlineData("[gfx.pixel(50,0), gfx.pixel(50,50), gfx.pixel(250,250), gfx.pixel(202,202)]", "[\"#FFFFFFFF\", \"#000000FF\", \"#FFFFFFFF\", \"#000000FF\"]",
		black, "gfx.drawEllipse 0,0,100,100", "gfx.fillEllipse 200,200,100,100")]
	[InlineData("[gfx.pixel(10,10), gfx.pixel(90,90), gfx.pixel(250,200), gfx.pixel(210,210)]", "[\"#FFFFFFFF\", \"#000000FF\", \"#FFFFFFFF\", \"#000000FF\"]",
		black, "gfx.fillPoly [[0,0],[100,0],[0,100]]", "gfx.drawPoly [[200,200],[300,200],[200,300]]")]
	[InlineData("[gfx.width, gfx.height, gfx.pixel(99,49)]", "[100, 50, \"#0000FFFF\"]", "gfx.clear \"#0000FF\", 100, 50")]
	[InlineData("gfx.pixel(1,1)", "#00FF00FF", black, "gfx.color = \"#00FF00\"", "gfx.setPixel 1,1")]
	[InlineData("[gfx.pixel(105,105), gfx.pixel(205,205)]", "[\"#FFFFFFFF\", \"#FF0000FF\"]", black, "gfx.setPixel 5,5",
		"img = gfx.getImage(0,0,20,20)", "gfx.drawImage img, 100, 100", "gfx.drawImage img,200,200,20,20,0,0,20,20,\"#FF0000\"")]
	[InlineData("[img.pixel(3,1), img.pixel(0,0), img.width, img.height, sub.pixel]", "[\"#00FF00FF\", \"#FF0000FF\", 4, 2, \"#00FF00FF\"]",
		"img = Image.create(2,4,\"#FF0000\")", "img.setPixel 0,0,\"#00FF00\"", "sub = img.getImage(0,0,1,1)",
		"img.flip", "img.rotate 90")]
	[InlineData("[img.width, img.height]", "[30, 20]", "img = Image.fromScreen(30,20)")]
	[InlineData("[gfx.pixel(-1,-1), gfx.pixel(0,0)]", "[\"#00000000\", \"#FF0000FF\"]", black,
		"gfx.setPixel -1,-1,\"#FF0000\"; gfx.print \"hi\", 10, 10; gfx.setPixel 0,0,\"#FF0000\"")]
	[InlineData("[gfx.pixel(100,100), gfx.pixel(0,0)]", "[\"#000000FF\", \"#FF0000FF\"]", black,
		"gfx.drawImage new Image, 100, 100; gfx.setPixel 0,0,\"#FF0000\"")]
	public void PixelJobs(string expr, string expected, params string[] lines) {
		// Script.Print boots the player again for each case, so no case sees another's drawing.
		Assert.Equal(expected, Script.Print(expr, lines));
	}

	[Fact]
	public void ScaleAndScrollMoveTheDisplay() {
		Script.Print("gfx.scale", "gfx.scale = 2", "gfx.scrollX = 10");
		// Display 5 is the pixel display here. Scale 2 must give a local scale of 2, and scrollX
		// 10 must move it 0.1 to the left.
		var t = DisplayManager.instance.Display(5, DisplayManager.Mode.Pixel).transform;
		Assert.Equal(2, t.localScale.x);
		Assert.Equal(-0.1f, t.localPosition.x, 4);
	}

	[Fact]
	public void DrawPolyNeedsAList() {
		Player.Boot();
		// The error is expected somewhere in the screen text that Run returns, not as an
		// exception.
		Assert.Contains("List of [x,y] coordinates required for drawPoly", Player.Run("gfx.drawPoly 5\n"));
	}

	[Fact]
	public void DateStrKeepsFractionalSeconds() {
		// _dateStr of 1.5 seconds with ".fff" must give 500 milliseconds. _dateVal, reading back a
		// formatted 1.25, must give 1.25 again, so the fraction survives the round trip.
		Assert.Equal("[\"00:00:01.500\", 1.25]", Script.Print(
			"[_dateStr(1.5, \"HH:mm:ss.fff\"), _dateVal(_dateStr(1.25, \"yyyy-MM-dd HH:mm:ss.fff\"))]"));
	}

	[Fact]
	public void InfiniteScrollYLeavesThePixelDisplayWhereItWas() {
		// Setting scrollY to 1/0 (infinity) must leave the display at -0.05, where scrollY 5 put
		// it.
		Script.Print("gfx.scrollY", "gfx.scrollY = 5", "gfx.scrollY = 1/0");
		var t = DisplayManager.instance.Display(5, DisplayManager.Mode.Pixel).transform;
		Assert.Equal(-0.05f, t.localPosition.y, 4);
	}
}
