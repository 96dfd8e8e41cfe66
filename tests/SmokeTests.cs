using Xunit;

public class SmokeTests : Fixture {
	[Fact]
	public void FirstLaunchShowsTutorial() {
		Launch ();
		Assert.Contains ("tutorial_text", Do ("show"));
	}
}
