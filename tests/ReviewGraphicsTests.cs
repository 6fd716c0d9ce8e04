using Xunit;

/// <summary>Regression tests for the mends of the graphics/geometry/colour/date review.</summary>
public class ReviewGraphicsTests {
	[Fact]
	public void DateStrKeepsFractionalSeconds() {
		Assert.Equal("[\"00:00:01.500\", 1.25]", Script.Print(
			"[_dateStr(1.5, \"HH:mm:ss.fff\"), _dateVal(_dateStr(1.25, \"yyyy-MM-dd HH:mm:ss.fff\"))]"));
	}

	[Fact]
	public void InfiniteScrollYLeavesThePixelDisplayWhereItWas() {
		Script.Print("gfx.scrollY", "gfx.scrollY = 5", "gfx.scrollY = 1/0");
		var t = DisplayManager.instance.Display(5, DisplayManager.Mode.Pixel).transform;
		Assert.Equal(-0.05f, t.localPosition.y, 4);
	}
}
