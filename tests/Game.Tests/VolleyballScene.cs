using System;
using System.Linq;
using UnityEngine;

// VolleyballScene: what the volleyball drills' levels hold in common (VBVolleyball's fields and children): the
// player avatar (_Jumpee), the NPC (_BravilixNPC) with its head and palm bones, the target and the left and right
// target spots, the balls, "AvatarStartMarker", the scoring (primary 5, meter 1; secondary 10, meter 2; each fail
// drains 1) and a calorie for each direction (right, left, middle). The player stands at the start marker (0,0,12)
// facing the NPC's side (-z): the player's left is +x.
public static class VolleyballScene
{
	public const string Head = "MainRoot/Root_J/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_J";
	public const string Palm = "MainRoot/Root_J/Spine01_J/Spine02_J/Spine03_J/L_Clav_J/L_Bic_J/L_Elb_J/L_ForArm_J/L_Wrst_J/L_Mid01_J";

	public static T Build<T>(GameObject gi, string avatar, Type ball, int balls) where T : VBVolleyball
	{
		T game = gi.AddComponent<T>();
		VolleyBallScoring scoring = gi.AddComponent<VolleyBallScoring>();
		scoring._PrimaryAction = new GameScoring.ActionEntry { _ScoreValue = 5, _MeterValue = 1, _NegativeMeterValue = 1 };
		scoring._SecondaryAction = new GameScoring.ActionEntry { _ScoreValue = 10, _MeterValue = 2, _NegativeMeterValue = 1 };
		DrillScene.Calories(gi, 0f, 1f, 1f, 1f);
		game._GameTime = 30;
		game._NextBallTime = new VBVolleyball.NextBallTime();

		game._Jumpee = DrillScene.Avatar(gi, avatar);
		GameObject marker = DrillScene.Child(gi, "AvatarStartMarker");
		marker.transform.position = new Vector3(0f, 0f, 12f);
		marker.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		game._BravilixNPC = Npc(gi, "PfBravilix");
		game._TargetObject = DrillScene.Child(gi, "Target");
		game._TargetLeft = DrillScene.Child(gi, "TargetLeft").transform;
		game._TargetRight = DrillScene.Child(gi, "TargetRight").transform;
		game._Ball = Enumerable.Range(0, balls).Select(i => DrillScene.Child(gi, "Volleyball" + i, typeof(Rigidbody), typeof(SphereCollider), ball)).ToArray();
		return game;
	}

	// an NPC: AvAvatar, its animation and animation events on its root, the head and the palm bones
	public static GameObject Npc(GameObject gi, string name)
	{
		GameObject npc = DrillScene.Child(gi, name, typeof(AvAvatar), typeof(Animation));
		npc.AddComponent<AvAvatarAnim>()._Events = new AvAvatarAnimEvent[0];
		foreach (string path in new[] { Head, Palm })
		{
			GameObject bone = npc;
			foreach (string part in path.Split('/'))
				bone = bone.transform.Find(part) != null ? bone.transform.Find(part).gameObject : DrillScene.Child(bone, part);
		}
		return npc;
	}

	// a server's index-finger bones (the ball is held between them) and its upper body animated on its own
	public static void Server(GameObject avatar)
	{
		Transform top = avatar.transform.Find("Legs/Root_J/Top");
		top.gameObject.AddComponent<Animation>();
		top.gameObject.AddComponent<AvAvatarAnim>()._Events = new AvAvatarAnimEvent[0];
		foreach (string side in new[] { "L", "R" })
			DrillScene.Child(top.Find("Root_Con/Spine01_J/Spine02_J/Spine03_J/" + side + "_Clav_J/" + side + "_Bic_J/" + side + "_Elb_J/" + side + "_Wrst_J").gameObject, side + "_Ind01_J");
	}

	// the served ball, once it is that close to the player
	public static VBall Served(DrillScene s, VBVolleyball game, float within)
	{
		VBall ball = null;
		s.RunUntil(() => (ball = Ball(game, VBState.SERVE)) != null
			&& (ball.transform.position - game._Jumpee.transform.position).magnitude < within, "the serve");
		return ball;
	}

	// the swing as the served ball comes in reach: to the target's side (1), to the other (-1) or straight ahead (0)
	public static void Meet(DrillScene s, VBVolleyball game, float side)
	{
		Served(s, game, 7f);
		Swing(side * TowardsTarget(game));
	}

	// the ball let through: it hits the player
	public static void HitsPlayer(DrillScene s, VBVolleyball game, VBall ball)
	{
		s.RunUntil(() => ball.transform.position.z > 11.5f, "the ball at the player");
		DrillScene.Hit(ball.gameObject, game._Jumpee);
	}

	// the stick to the side of the target that the drill holds up
	public static float TowardsTarget(VBVolleyball game) { return game.mTarget == game.pTargetObjectL.transform ? -1f : 1f; }

	// the ball in a state (the one served to the player: SERVE)
	public static VBall Ball(VBVolleyball game, VBState state)
	{
		return game._Ball.Select(b => b.GetComponent<VBall>()).FirstOrDefault(b => b.pVBState == state);
	}

	// a swing of the remote (z over 1) with the Nunchuk stick to one side (x: +1 right, -1 left, 0 middle)
	public static void Swing(float stick)
	{
		EngineHost.WiiRemotes[0].nunchuk.stick = new Vector2(stick, 0f);
		EngineHost.SetRemote(0, new Vector3(0f, 0f, 2f));
		EngineHost.Step();
		EngineHost.SetRemote(0, Vector3.zero);
		EngineHost.WiiRemotes[0].nunchuk.stick = Vector2.zero;
	}
}
