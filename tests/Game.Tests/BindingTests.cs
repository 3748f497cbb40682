using UnityEngine;
using Xunit;

public class BindingTests : GameTest
{
	[Fact]
	public void WiiInputControlReadsTheRemoteTheHostSet()
	{
		EngineHost.SetRemote(0, new Vector3(0.5f, -1f, 2f), WiiButton.A);
		EngineHost.Step();

		WiiInputControl.GetWiiRemoteInput();

		Assert.True(WiiInputControl.pRemote[0].GetButton(WiiButton.A));
		Assert.False(WiiInputControl.pRemote[0].GetButton(WiiButton.B));
		Assert.Equal(new Vector3(0.5f, -1f, 2f), WiiInputControl.pRemote[0].acceleration);
	}
}
