using UnityEngine;
using Xunit;

public class MenuTests : MenuTest
{
	[Fact]
	public void MainMenuLeadsToEachMenuByPointerAndDPad()
	{
		StartMenu();
		Assert.Equal(MenuState.MAINMENU, Menu.pMenuState);
		Assert.True(Main.enabled);

		Click(Main, "HighScores");
		Assert.Equal(MenuState.HIGHSCORES, Menu.pMenuState);
		Assert.True(Scores.enabled && !Main.enabled);
		PressWii(0, WiiButton.B);
		Assert.Equal(MenuState.MAINMENU, Menu.pMenuState);

		PressWii(0, WiiButton.BOTTOM, 2);
		PressWii(0, WiiButton.BOTTOM, 2);
		PressWii(0, WiiButton.BOTTOM, 2);
		Press("WiiMappedA_TestOnly");
		Assert.Equal(MenuState.PROFILES, Menu.pMenuState);
		Assert.Equal(MenuState.PROFILES, UiProfiles.mCurrentSelection);
		AssertNoExceptions();
	}
}
