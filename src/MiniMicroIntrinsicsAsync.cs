/// <summary>Home for asynchronous intrinsic helpers; MiniMicroAPI.HttpAndImage.cs imports it, and it holds none yet.</summary>
public static class MiniMicroIntrinsicsAsync {
}
