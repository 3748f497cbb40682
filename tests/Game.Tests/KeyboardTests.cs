/*
 * Drives the on-screen keyboard that the avatar creator opens for a new profile, clicking its keys
 * through FrameworkScene. It checks the typed text, how that text is handed to the creator and
 * saved, the twelve-letter cap, and the dialog that refuses an empty or taken name. NewProfile
 * must run first, because it sets the two fields that Type and every assertion read.
 */
using UnityEngine;
using Xunit;

public class KeyboardTests : MenuTest
{
	/// <summary>
	/// set by NewProfile; both belong to the "AvatarCreator" level that OpenCreator loads
	/// </summary>
	UiKbKeyboard mKeyboard;
	UiAVCreator mCreator;

	// a new profile (slot 1; Bob's is slot 3): the creator opens the keyboard at once
	void NewProfile()
	{
		StartMenu((3, "Bob"));
		mCreator = OpenCreator(1);
		mKeyboard = (UiKbKeyboard)GameObject.Find("PfUiKbKeyboard").GetComponent(typeof(UiKbKeyboard));
	}

	// clicks the keys that show these letters; '^' is the shift key, '<' backspace
	void Type(string keys)
	{
		// a character with no matching key clicks nothing and is silently skipped, and key texts
		// are lower-cased before the compare, so letters must be given in lower case
		foreach (char c in keys)
		{
			if (c == '^' || c == '<')
			{
				FrameworkScene.Click(mKeyboard, c == '^' ? "ShiftBtn" : "BackSpaceBtn");
				continue;
			}
			UiItem row = mKeyboard.FindItem("Keys");
			for (int i = 0; i < row.GetNumChildren(); i++)
				if (row.FindChildItemAt(i).GetText().ToLower() == c.ToString())
					FrameworkScene.Click(row.FindChildItemAt(i));
		}
	}

	[Fact]
	public void ATypedNameGoesToTheCreatorAndIsSavedWithTheProfile()
	{
		NewProfile();
		// while the keyboard is up the creator underneath is disabled, and a new profile starts
		// with no text
		Assert.True(mKeyboard._Visible && mCreator._Disabled);
		Assert.Equal("", mKeyboard.pText);

		// shift acts on one letter only, so "^ann" gives a capital first letter followed by lower
		// case
		Type("^ann");
		Assert.Equal("Ann", mKeyboard.pText);
		FrameworkScene.Click(mKeyboard, "OKBtn");
		EngineHost.RunFrames(30); // the keyboard slides out

		Assert.Equal("Ann", mCreator.FindItem("Name").GetText());
		Assert.False(mKeyboard._Visible || mCreator._Disabled);
		FrameworkScene.Click(mCreator, "BtnOK");
		Assert.Equal("Ann", ProfileDisplayData.pInstance.GetDisplayName(0));
		AssertNoExceptions();
	}

	[Fact]
	public void KeysTypeUpToTwelveLettersWithShiftForOneAndBackspaceTakingTheLast()
	{
		NewProfile();
		// fourteen letters are typed after the shift; the last two, m and n, are dropped at the
		// twelve-letter cap
		Type("^abcdefghijklmn");
		Assert.Equal("Abcdefghijkl", mKeyboard.pText);
		// each '<' removes the last letter, so "l" and then "k" go
		Type("<<");
		Assert.Equal("Abcdefghij", mKeyboard.pText);
	}

	[Theory]
	[InlineData("", "Please enter a name")]
	[InlineData("bob", "Profile Exists")]
	public void OKRefusesAnEmptyOrTakenNameWithAMessage(string typed, string message)
	{
		NewProfile();
		Type(typed);
		FrameworkScene.Click(mKeyboard, "OKBtn");

		// the refusal uses the shared generic dialog held by UiPauseMenu, and the keyboard is
		// disabled while it shows
		UiGenericDB db = UiPauseMenu.mGenericDB;
		Assert.True(db.enabled && mKeyboard._Disabled);
		Assert.Equal(message, ((UiText)db.FindItem("TxtDialog")).GetText());
		FrameworkScene.Click(db, "OKBtn");

		// after OK the dialog closes, the text is cleared and the keyboard stays open for another
		// try
		Assert.False(db.enabled || mKeyboard._Disabled);
		Assert.Equal("", mKeyboard.pText);
		Assert.True(mKeyboard._Visible);
	}
}
