	
/// <summary>
/// Holds the animation clip names for the Bravilix character as string constants, so every caller
/// shares one spelling of each clip.
/// </summary>
public class BravilixAnims {
	public const string ANIM_IDLE = "VBallIdle";
	public const string ANIM_RUN = "VBallRun";
	public const string ANIM_SERVE = "VBallServe";
	public const string ANIM_SPIKE = "VBallSpike";
	public const string ANIM_SPIKEIDLE = "VBallSpikeIdle";
	public const string ANIM_DUCK = "BaseballDuck";
	public const string ANIM_MENUIDLE = "MenuIdle";
}
