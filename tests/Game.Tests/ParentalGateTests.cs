// The parents' links behind the parental gate. The gate asks to hold two fingers on the
// screen for three seconds; a test passes it only that way.
using Xunit;

public class ParentalGateTests
{
	// What an adult does: two fingers down, held past three seconds, then lifted.
	static readonly string[] Adult = { "press 1 300 600", "press 2 700 600", "wait 3.1", "release 1", "release 2", "wait 0.1" };

	// The addresses opened, from what a script printed.
	static string Opened(string output)
	{
		string opened = "";
		foreach (string line in output.Split('\n')) {
			if (line.StartsWith("open ")) opened += line.Substring(5) + " ";
		}
		return opened.Trim();
	}

	[Fact]
	public void ShowForParentsOpensTheAddressOnlyAfterTheGatePasses()
	{
		Play.Run("wait 0.2");
		TBNativeBinding.ShowForParents("https://parents.example/");
		Assert.True(ParentalLock.visible);
		// A second call while the gate is up does nothing.
		TBNativeBinding.ShowMoreApps("market://more", "https://more.example/");

		string opened = Play.More("press 1 300 600", "press 2 700 600", "wait 2.9");
		Assert.True(ParentalLock.visible);
		Assert.Equal("", Opened(opened));

		opened = Play.More("wait 0.2", "release 1", "release 2", "wait 0.1");
		Assert.False(ParentalLock.visible);
		Assert.Equal("https://parents.example/", Opened(opened));
	}

	[Fact]
	public void AFailedGateOpensNothing()
	{
		Play.Run("wait 0.2");
		// A tap, as a child does.
		TBNativeBinding.ShowForParents("https://parents.example/");
		string opened = Play.More("press 1 500 600", "release 1", "wait 0.1");
		Assert.False(ParentalLock.visible);
		// Two fingers, one lifted too soon.
		TBNativeBinding.ShowForParents("https://parents.example/");
		opened += Play.More("press 1 300 600", "press 2 700 600", "wait 1", "release 2", "release 1", "wait 0.1");
		Assert.False(ParentalLock.visible);
		// A whole hand.
		TBNativeBinding.ShowMoreApps("market://more", "https://more.example/");
		opened += Play.More("press 3 300 600", "press 4 500 600", "press 5 700 600", "wait 3.1");
		Assert.False(ParentalLock.visible);
		opened += Play.More("release 3", "release 4", "release 5", "wait 3");
		Assert.Equal("", Opened(opened));
	}

	[Fact]
	public void ShowMoreAppsOpensTheMarketOrElseTheFallback()
	{
		Play.Run("wait 0.2");
		TBNativeBinding.ShowMoreApps("market://more", "https://more.example/");
		string opened = Play.More(Adult);
		TBNativeBinding.ShowMoreApps("", "https://more.example/");
		opened += Play.More(Adult);
		Assert.Equal("market://more https://more.example/", Opened(opened));
	}

	[Fact]
	public void TheGateKeepsItsTouchesFromTheGame()
	{
		Play.Run("wait 0.2");
		TBNativeBinding.ShowForParents("https://parents.example/");
		Play.More("press 1 @ShelfHandle", "release 1", "wait 0.5");
		Assert.True(ShelfController.Instance.IsClosed);
	}
}
