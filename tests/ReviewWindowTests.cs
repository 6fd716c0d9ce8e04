using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// Regression tests for mends found in review of the window helpers.
public class ReviewWindowTests {
	readonly string usr = Path.Combine(Path.GetTempPath(), "reviewwindow-tests-usr");

	public ReviewWindowTests() {
		Directory.CreateDirectory(usr);
		PlayerPrefs.SetString("/usr path", usr);
	}

	/// A scale just under a half-integer snaps to it, as one just over it does.
	[Fact]
	public void ScaleJustUnderAHalfSnapsToIt() {
		Player.Boot("-scale", "1.47");
		Assert.Equal(1.5f, Object.FindObjectOfType<CanvasScaler>().scaleFactor);
	}

	/// A program saved with a UTF-8 byte order mark loads and runs (the mark is not text).
	[Fact]
	public void ByteOrderMarkIsNotPartOfTheText() {
		File.WriteAllText(Path.Combine(usr, "bom.ms"), "print \"bom ok\"\n", new System.Text.UTF8Encoding(true));
		Player.Boot();
		Assert.EndsWith("bom ok", Player.Run("run \"bom\"\n").TrimEnd(']', '\n'));
	}
}
