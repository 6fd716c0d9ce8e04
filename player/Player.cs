// The start: builds the scene in code and runs the frame loop (see README).
public static class Player {
	public static void Main(string[] args) {
	}
}
