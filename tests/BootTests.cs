using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BuildTests {
	[Fact]
	public void PlayerAssemblyLoads() {
		Assert.NotNull(typeof(Shell).Assembly);
	}
}
