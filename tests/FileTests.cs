/*
 * Tests the player's file and disk commands against a temporary folder that each test instance
 * creates and Dispose deletes. Each boot mounts that folder, or a new .minidisk file beside it, as
 * /usr. The tests run script lines with Player.Run and compare the screen's last lines, or the
 * files on disk, with what they expect.
 */
using System.Text;
using System;
using System.IO;
using Xunit;

/// Disks and files, through the booted program on a /usr of our making.
public class FileTests : IDisposable {
	/// <summary>
	/// A new Guid per instance, with xUnit making one instance per test, keeps tests from sharing
	/// files.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "filetests-" + Guid.NewGuid().ToString("N"));
	readonly string usr;

	public FileTests() {
		usr = Path.Combine(dir, "usr");
		Directory.CreateDirectory(usr);
	}

	public void Dispose() {
		// Errors while deleting are swallowed so cleanup can't fail a test.
		try { Directory.Delete(dir, true); } catch {}
	}

	/// Boot with -usr the folder (or, if zip, a new .minidisk beside it), and -usr2 if given.
	void Boot(bool zip = false, string usr2 = null) {
		// Stored preferences are cleared before every boot so none set by an earlier test carry
		// over.
		UnityEngine.PlayerPrefs.DeleteAll();
		string usrArg = zip ? Path.Combine(dir, "user.minidisk") : usr;
		if (usr2 == null) Player.Boot("-usr", usrArg);
		else Player.Boot("-usr", usrArg, "-usr2", usr2);
	}

	/// <summary>
	/// Returns the n lines before the last one, which is the prompt. For "a\nb\n]" and n = 1 the
	/// split gives three lines, start max(0, 3-1-1) = 1 and count min(1, 2) = 1, so the result is
	/// "b".
	/// </summary>
	static string Last(string screen, int n = 1) {
		var lines = screen.Split('\n');
		return string.Join("\n", lines, Math.Max(0, lines.Length - n - 1), Math.Min(n, lines.Length - 1));
	}

	[Fact]
	public void UsrStartupRunsAtBoot() {
		File.WriteAllText(Path.Combine(usr, "startup.ms"), "print \"usr startup ran\"");
		Boot();
		Assert.Contains("usr startup ran", Player.Screen());
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void WriteThenReadText(bool zip) {
		Boot(zip);
		Player.Run("_fileWrite \"a.txt\", \"hi\"\n");
		Assert.Equal("hi", Last(Player.Run("_fileReadText(\"a.txt\")\n")));
		if (zip) {
			// In zip mode the file becomes an entry in the .minidisk archive instead of a loose
			// file.
			using (var z = Ionic.Zip.ZipFile.Read(Path.Combine(dir, "user.minidisk"))) Assert.NotNull(z["a.txt"]);
		} else Assert.Equal("hi", File.ReadAllText(Path.Combine(usr, "a.txt")));
	}

	[Fact]
	public void ReadLines() {
		File.WriteAllText(Path.Combine(usr, "l.txt"), "one\r\ntwo\nthree\n");
		Boot();
		Assert.Equal("[\"one\", \"two\", \"three\"]", Last(Player.Run("_fileReadLines(\"/usr/l.txt\")\n")));
	}

	[Fact]
	public void MakeDirAndCurDir() {
		Boot();
		Player.Run("mkdir \"sub\"\n");
		Assert.True(Directory.Exists(Path.Combine(usr, "sub")));
		Player.Run("env.curdir = \"/usr/sub\"\n");
		Assert.Equal("/usr/sub", Last(Player.Run("pwd\n")));
		// From /usr/sub, .. and . resolve step by step, even through the absent x, to
		// /usr/sub/b.txt.
		Player.Run("_fileWrite \"../x/../sub/./b.txt\", \"bee\"\n");
		Assert.Equal("bee", File.ReadAllText(Path.Combine(usr, "sub", "b.txt")));
	}

	[Fact]
	public void DeleteFileAndMissingFile() {
		File.WriteAllText(Path.Combine(usr, "gone.txt"), "x");
		Boot();
		Player.Run("delete \"gone.txt\"\n");
		Assert.False(File.Exists(Path.Combine(usr, "gone.txt")));
		Assert.Equal("File not found", Last(Player.Run("delete(\"gone.txt\")\n")));
	}

	[Fact]
	public void PathAboveRootIsAnError() {
		Boot();
		// From /usr, two .. steps would go above the root, and the error quotes the unresolved
		// path.
		Assert.Equal("Invalid path: /usr/../../x", Last(Player.Run("_fileReadText(\"../../x\")\n")));
	}

	[Fact]
	public void LoadRunSaveReset() {
		File.WriteAllText(Path.Combine(usr, "prog.ms"), "print \"prog ran\"");
		Boot();
		// The name has no extension, so .ms is added, as the nosuch.ms message below also shows.
		Player.Run("load \"prog\"\n");
		Assert.Contains("prog ran", Player.Run("run\n"));
		Assert.Equal("Unable to read nosuch.ms", Last(Player.Run("run \"nosuch\"\n")));
		Player.Run("save \"copy.ms\"\n");
		Assert.Equal("print \"prog ran\"", File.ReadAllText(Path.Combine(usr, "copy.ms")));
		Player.Run("reset\n");
		// After reset there is no program, so none of the three lines before the prompt says prog
		// ran.
		Assert.DoesNotContain("prog ran", Last(Player.Run("run\n"), 3));
	}

	[Fact]
	public void ExitReturnsToPrompt() {
		File.WriteAllText(Path.Combine(usr, "ex.ms"), "print \"before\"\nexit\nprint \"after\"");
		Boot();
		string screen = Player.Run("run \"ex.ms\"\n");
		Assert.Contains("before", screen);
		Assert.DoesNotContain("after", screen);
		Assert.Equal("ok", Last(Player.Run("print \"ok\"\n")));
	}

	[Fact]
	public void ShellProgramRunsAfterProgram() {
		File.WriteAllText(Path.Combine(usr, "sh.ms"), "print \"shell here\"");
		File.WriteAllText(Path.Combine(usr, "p.ms"), "print \"program\"");
		Boot();
		Player.Run("env.shell = \"/usr/sh.ms\"\n");
		// The program named in env.shell runs once p.ms ends.
		Assert.Contains("shell here", Player.Run("run \"p.ms\"\n"));
	}

	[Fact]
	public void ImportFromUsrLib() {
		Directory.CreateDirectory(Path.Combine(usr, "lib"));
		File.WriteAllText(Path.Combine(usr, "lib", "mylib.ms"), "answer = 42");
		Boot();
		Player.Run("import \"mylib\"\n");
		Assert.Equal("42", Last(Player.Run("print mylib.answer\n")));
		Assert.Contains("library not found: nolib", Player.Run("import \"nolib\"\n"));
	}

	[Fact]
	public void FileHandleWritesAndReads() {
		Boot();
		Player.Run("f = file.open(\"/usr/x.txt\", \"w\"); f.writeLine \"one\"; f.write \"two\"; f.close\n");
		Assert.Equal("one\ntwo", File.ReadAllText(Path.Combine(usr, "x.txt")));
		Player.Run("f = file.open(\"/usr/x.txt\")\n");
		Assert.Equal("one", Last(Player.Run("print f.readLine\n")));
		// atEnd prints 0 for false and 1 for true.
		Assert.Equal("0", Last(Player.Run("print f.atEnd\n")));
		Assert.Equal("two", Last(Player.Run("print f.read\n")));
		Assert.Equal("1", Last(Player.Run("print f.atEnd\n")));
	}

	[Fact]
	public void ExportAndImport() {
		string cwd = Directory.GetCurrentDirectory();
		// export and import use the working directory, which is process-wide, so it is set to dir
		// and restored in finally.
		Directory.SetCurrentDirectory(dir);
		try {
			Boot(true);
			Player.Run("_fileWrite \"e.txt\", \"exported\"\n");
			Player.Run("file.export \"e.txt\"\n");
			Assert.Equal("exported", File.ReadAllText(Path.Combine(dir, "e.txt")));
			File.WriteAllText(Path.Combine(dir, "i.txt"), "imported");
			Player.Run("file.import \"i.txt\"\n");
			Assert.Equal("imported", Last(Player.Run("_fileReadText(\"i.txt\")\n")));
		} finally {
			Directory.SetCurrentDirectory(cwd);
		}
	}

	[Fact]
	public void Usr2IsMounted() {
		string usr2 = Path.Combine(dir, "usr2");
		Directory.CreateDirectory(usr2);
		File.WriteAllText(Path.Combine(usr2, "t.txt"), "second");
		Boot(false, usr2);
		Assert.Equal("second", Last(Player.Run("_fileReadText(\"/usr2/t.txt\")\n")));
	}

	/// A program saved with a UTF-8 byte order mark loads and runs (the mark is not text).
	[Fact]
	public void ByteOrderMarkIsNotPartOfTheText() {
		File.WriteAllText(Path.Combine(usr, "bom.ms"), "print \"bom ok\"\n", new System.Text.UTF8Encoding(true));
		Boot();
		// TrimEnd strips the trailing prompt and newlines so EndsWith checks the program's last
		// output.
		Assert.EndsWith("bom ok", Player.Run("run \"bom\"\n").TrimEnd(']', '\n'));
	}
}
