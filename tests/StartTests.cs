using Xunit;

public class StartTests
{
	[Fact]
	public void MainMenuPlaysMenuMusicAndKeepsTheManagers()
	{
		using Harness h = new Harness().Start("MainMenu", "state");
		Assert.Contains("music MenuMusic", h.Output);
		Assert.Contains("\nSoundManager (", h.Output);
		Assert.Contains("\nOthersManager (", h.Output);
		Assert.Contains("\nPhotonNetworkManager (", h.Output);
	}
}
