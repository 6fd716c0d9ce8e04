/// <summary>Home for asynchronous intrinsic helpers; MiniMicroAPI.4.cs imports it, and it holds none yet.</summary>
public static class MiniMicroIntrinsicsAsync {
}
