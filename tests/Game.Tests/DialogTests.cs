/*
 * Tests the pause menu's shared dialogs on the scene that SystemScene.Start builds. They check
 * which buttons each dialog kind shows, that waiting dialogs disable their caller, and that a
 * click sends the answer to the caller's GameObject. Asker records the answer messages it
 * receives, so a test can compare them with the button clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DialogTests : GameTest
{
	// a caller of the dialogs that records the answers it is sent
	public class Asker : MonoBehaviour
	{
		public List<string> mAnswers = new List<string>();
		void OnYesButton() { mAnswers.Add("Yes"); }
		void OnNoButton() { mAnswers.Add("No"); }
		void OnOkClicked() { mAnswers.Add("OK"); }
	}

	[Theory]
	[InlineData("YesBtn", "Yes")]
	[InlineData("NoBtn", "No")]
	public void AYesNoDialogSendsTheAnswerToItsCaller(string button, string answer)
	{
		SystemScene.Start();
		UiGenericDB db = UiPauseMenu.mGenericDB;
		Asker asker = (Asker)new GameObject("Asker").AddComponent(typeof(Asker));
		EngineHost.Step();

		// Even with the second argument null, the answer still reaches asker through the
		// GameObject passed.
		UiPauseMenu.ShowDialogBox(true, null, asker.gameObject, "Delete this profile?");
		Assert.True(db.enabled && UiGenericDB.pIsEnabled);
		Assert.Equal("Delete this profile?", ((UiText)db.FindItem("TxtDialog")).GetText());
		Assert.True(db.FindItem("YesBtn").IsVisible() && db.FindItem("NoBtn").IsVisible());
		Assert.False(db.FindItem("OKBtn").IsVisible());
		FrameworkScene.Click(db, button);

		Assert.Equal(new[] { answer }, asker.mAnswers);
		AssertNoExceptions();
	}

	[Theory]
	[InlineData("Message", "")]
	[InlineData("YesNo", "YesBtn NoBtn")]
	[InlineData("OK", "OKBtn")]
	[InlineData("A", "AButton")]
	public void EachDialogShowsItsOwnButtonsAndHoldsItsCallerBack(string kind, string shown)
	{
		SystemScene.Start();
		UiGenericDB db = UiPauseMenu.mGenericDB;
		UiInterface caller = FrameworkScene.Ui<UiInterface>(new GameObject("Caller"));
		EngineHost.Step();

		switch (kind)
		{
			case "Message": UiPauseMenu.ShowDialogBox(true, caller.gameObject, "Saving"); break;
			case "YesNo": UiPauseMenu.ShowDialogBox(true, caller, caller.gameObject, "Quit?"); break;
			case "OK": UiPauseMenu.ShowOKDialog(true, caller, caller.gameObject, "Please enter a name"); break;
			case "A": UiPauseMenu.ShowAButtonDialog(true, caller, caller.gameObject, "Press A"); break;
		}

		Assert.True(db.enabled);
		// A plain message leaves the caller enabled; each of the other three kinds disables it
		// while the dialog is up.
		Assert.Equal(kind != "Message", caller._Disabled);
		foreach (string button in new[] { "YesBtn", "NoBtn", "OKBtn", "CloseBtn", "AButton" })
			Assert.Equal(shown.Contains(button), db.FindItem(button).IsVisible());
	}

	[Fact]
	public void TheMessageBoxShowsItsTextUntilTakenDown()
	{
		SystemScene.Start();

		UiPauseMenu.ShowGenericMsgBox("Connect the Nunchuk");
		Assert.True(UiPauseMenu.mGenericMsgBox.enabled);
		Assert.Equal("Connect the Nunchuk", ((UiText)UiPauseMenu.mGenericMsgBox.FindItem("TxtDialog")).GetText());
		// The box stays enabled until DisableMsgBox takes it down.
		UiPauseMenu.DisableMsgBox();
		Assert.False(UiPauseMenu.mGenericMsgBox.enabled);
	}
}
