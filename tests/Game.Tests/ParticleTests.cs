using UnityEngine;
using qualavex;
using Xunit;

public class ParticleTests : GameTest
{
	// a one-shot burst of interface particles moves with its velocity, ages out, and the emitter then goes
	[Fact]
	public void EmittedParticlesMoveAgeAndTheEmitterGoesWhenTheyAreDone()
	{
		UiEmitter emitter = null;
		EngineHost.Build(() =>
		{
			emitter = FrameworkScene.Ui<UiEmitter>(new GameObject("PfUiEmitter"));
			emitter._Templates = new[] { new Texture2D(8, 8) };
			emitter._Particle = new UiParticleData();
			emitter._Emitter = new UiEmitterData { _Position = new Vector2(100, 100), _Velocity = new Vector2(60, 0),
				_Emit = true, _OneShot = true, _MinEmission = 3, _MaxEmission = 3, _MinEnergy = 1, _MaxEnergy = 1, _Destroy = true };
		});
		EngineHost.Step();
		emitter._Emitter._Emit = false;
		EngineHost.RunFrames(30);

		Assert.Equal(5, emitter.GetNumItems()); // the template, the burst of three and the first timed one
		ParticleUserData particle = (ParticleUserData)emitter.FindItemAt(3).GetUserData();
		Assert.InRange(particle.mPosition.x, 125f, 135f);
		Assert.True(emitter != null);

		EngineHost.RunFrames(40);
		Assert.True(emitter == null);
		AssertNoExceptions();
	}
}
