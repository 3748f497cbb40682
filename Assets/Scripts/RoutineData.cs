/*
 * Holds the fixed table of 17 routines in one shared instance, gives them their DrillID values in
 * the constructor, and answers lookups by id, by name and by player mode. GetGameInfo sums the
 * medal goals of a routine's drills from the scene's AchievementData. StartGame makes a routine
 * current, restarts it and loads the level of its first drill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The routines of the game and the one being played. Routine i has the id and save slot
// DrillID.Routine1 + i (18..34, after the 18 drills). Multiplayer lists leave out the routines
// holding a drill that multiplayer disables.
public class RoutineData
{
	/// <summary>
	/// Built when the class is first used; every caller shares it through pInstance.
	/// </summary>
	private static RoutineData mInstance = new RoutineData();

	/// <summary>
	/// Each D gives a drill, its difficulty shift and its times for easy, medium and hard; the
	/// order in this table sets each routine's id.
	/// </summary>
	private Routine[] mRoutines =
	{
		R("Warm Up", D(DrillID.Running, -1, 30, 40, 50), D(DrillID.VBBump, -1, 30, 40, 50), D(DrillID.BBShoot, -1, 30, 40, 50)),
		R("Basketball Workout", D(DrillID.BBLungPass, 0, 45, 60, 75), D(DrillID.BBShoot, 0, 45, 60, 75), D(DrillID.Running, 0, 45, 60, 75)),
		R("Baseball Workout", D(DrillID.BCatch, 0, 45, 60, 75), D(DrillID.BBat, 0, 45, 60, 75), D(DrillID.Running, 0, 45, 60, 75)),
		R("Volleyball Workout", D(DrillID.VBBump, 0, 45, 60, 75), D(DrillID.VBSet, 0, 45, 60, 75), D(DrillID.VBServe, 0, 45, 60, 75)),
		R("Football Workout", D(DrillID.FBRunBackRun, 0, 45, 60, 75), D(DrillID.FBQBPassing, 0, 45, 60, 75), D(DrillID.TireDrillRun, 0, 45, 60, 75)),
		R("Track Day", D(DrillID.Running, 0, 60, 75, 90), D(DrillID.TireDrillRun, 0, 45, 60, 75), D(DrillID.BicycleTrack, 0, 60, 75, 90)),
		R("Cool Moves", D(DrillID.IceSkating, 0, 45, 60, 75), D(DrillID.BalBallDodge, 0, 45, 60, 75), D(DrillID.Running, -1, 30, 45, 60)),
		R("Fight Fit", D(DrillID.Boxing, 0, 60, 75, 90), D(DrillID.TireDrillRun, 0, 45, 60, 75), D(DrillID.BalBallDodge, 0, 45, 60, 75)),
		R("Cardio Blast", D(DrillID.Running, 0, 45, 60, 75), D(DrillID.BicycleTrack, 0, 45, 60, 75), D(DrillID.IceSkating, 0, 45, 60, 75), D(DrillID.Boxing, 1, 45, 60, 75)),
		R("Balance Challenge", D(DrillID.BalBallDodge, 0, 45, 60, 75), D(DrillID.BalPinball, 0, 45, 60, 75), D(DrillID.FlyingRingRace, 0, 45, 60, 75), D(DrillID.StepAerobics, 0, 45, 60, 75)),
		R("Step It Up", D(DrillID.StepAerobics, 0, 60, 75, 90), D(DrillID.Running, 0, 45, 60, 75), D(DrillID.TireDrillRun, 1, 45, 60, 75)),
		R("Sky and Wheels", D(DrillID.FlyingRingRace, 0, 60, 75, 90), D(DrillID.BicycleTrack, 0, 60, 75, 90), D(DrillID.IceSkating, 0, 45, 60, 75)),
		R("Ball Games", D(DrillID.BBShoot, 0, 45, 60, 75), D(DrillID.BBat, 0, 45, 60, 75), D(DrillID.VBServe, 0, 45, 60, 75), D(DrillID.FBQBPassing, 0, 45, 60, 75)),
		R("Arcade Fun", D(DrillID.BalPinball, 0, 60, 75, 90), D(DrillID.BalBallDodge, 0, 45, 60, 75), D(DrillID.FlyingRingRace, 0, 45, 60, 75)),
		R("Leg Day", D(DrillID.TireDrillRun, 0, 45, 60, 75), D(DrillID.FBRunBackRun, 0, 45, 60, 75), D(DrillID.BBLungPass, 0, 45, 60, 75), D(DrillID.StepAerobics, 1, 45, 60, 75)),
		R("Arm Day", D(DrillID.Boxing, 0, 45, 60, 75), D(DrillID.BBat, 0, 45, 60, 75), D(DrillID.FBQBPassing, 0, 45, 60, 75), D(DrillID.VBSet, 0, 45, 60, 75)),
		R("Total Body", D(DrillID.Running, -1, 45, 60, 75), D(DrillID.Boxing, 0, 45, 60, 75), D(DrillID.VBBump, 0, 45, 60, 75), D(DrillID.IceSkating, 0, 45, 60, 75), D(DrillID.BalBallDodge, 1, 45, 60, 75)),
	};
	/// <summary>
	/// Save slot of each routine by its position in the table, equal to its id.
	/// </summary>
	private int[] mRoutineSaveIds;
	private Routine mCurrentRoutine;

	public static RoutineData pInstance { get { return mInstance; } }

	public Routine pCurrentRoutine
	{
		get { return mCurrentRoutine; }
		set { mCurrentRoutine = value; }
	}

	public int[] pRoutineSaveIds { get { return mRoutineSaveIds; } }

	private RoutineData()
	{
		mRoutineSaveIds = new int[mRoutines.Length];
		for (int i = 0; i < mRoutines.Length; ++i)
		{
			// Field initialisers run before the constructor, so the table already exists here; for
			// example, the third routine gets DrillID.Routine1 + 2.
			mRoutines[i].pRoutineId = DrillID.Routine1 + i;
			mRoutineSaveIds[i] = (int)mRoutines[i].pRoutineId;
		}
	}

	private static Routine R(string inName, params RoutineDrill[] inDrills)
	{
		Routine routine = new Routine();
		routine._Name = inName;
		routine._Drills = inDrills;
		return routine;
	}

	private static RoutineDrill D(DrillID inDrill, int inDifficultyShift, float inEasyTime, float inMediumTime, float inHardTime)
	{
		RoutineDrill drill = new RoutineDrill();
		drill._DrillID = inDrill;
		drill._DifficultyShift = inDifficultyShift;
		// Times are indexed easy, medium, hard.
		drill._Times = new float[] { inEasyTime, inMediumTime, inHardTime };
		return drill;
	}

	public Routine[] GetRoutines(bool inSinglePlayer)
	{
		List<Routine> routines = new List<Routine>();
		foreach (Routine routine in mRoutines)
		{
			bool playable = true;
			foreach (RoutineDrill drill in routine._Drills)
			{
				// In single player every routine passes; otherwise, one drill whose level is in
				// pDisableDrillsForMP drops the whole routine.
				playable &= inSinglePlayer || Array.IndexOf(DrillData.pDisableDrillsForMP, DrillData.mDrillLevels[(int)drill._DrillID]) < 0;
			}
			if (playable)
			{
				routines.Add(routine);
			}
		}
		return routines.ToArray();
	}

	public Routine GetRoutine(int inRoutineId)
	{
		// Linear search by id; returns null when nothing matches.
		foreach (Routine routine in mRoutines)
		{
			if ((int)routine.pRoutineId == inRoutineId)
			{
				return routine;
			}
		}
		return null;
	}

	public Routine GetRoutine(DrillID inRoutineId)
	{
		return GetRoutine((int)inRoutineId);
	}

	public Routine GetRoutine(string inName, bool inSinglePlayer)
	{
		// Only the routines allowed for the mode are searched, so a routine excluded from
		// multiplayer is not found by name there.
		foreach (Routine routine in GetRoutines(inSinglePlayer))
		{
			if (routine._Name == inName)
			{
				return routine;
			}
		}
		return null;
	}

	public int GetRoutineSaveId(Routine inRoutine)
	{
		// A null routine maps to -1.
		return (inRoutine != null) ? (int)inRoutine.pRoutineId : -1;
	}

	// Medal goals of a routine: the sums of its drills' goals.
	public AchievementData.GameInfo GetGameInfo(DrillID inRoutineId)
	{
		Routine routine = GetRoutine(inRoutineId);
		if (routine == null)
		{
			// An unknown id gives null.
			return null;
		}

		// Goals come from the AchievementData component on the scene object named
		// PfAchievementData.
		AchievementData data = GameObject.Find("PfAchievementData").GetComponent(typeof(AchievementData)) as AchievementData;
		AchievementData.GameInfo info = new AchievementData.GameInfo();
		info._Drill = inRoutineId;
		info._Score = new AchievementData.Goals();
		info._Calories = new AchievementData.Goals();
		info._PlayTime = new AchievementData.Goals();
		// Drills with no goal data are skipped; for example, drills with gold score goals of 100
		// and 150 give the routine 250.
		foreach (RoutineDrill drill in routine._Drills)
		{
			AchievementData.GameInfo drillInfo = data.GetGameInfo(drill._DrillID);
			if (drillInfo != null)
			{
				AddGoals(info._Score, drillInfo._Score);
				AddGoals(info._Calories, drillInfo._Calories);
				AddGoals(info._PlayTime, drillInfo._PlayTime);
			}
		}
		return info;
	}

	private static void AddGoals(AchievementData.Goals inTotal, AchievementData.Goals inGoals)
	{
		inTotal._Gold += inGoals._Gold;
		inTotal._Silver += inGoals._Silver;
		inTotal._Bronze += inGoals._Bronze;
	}

	// Starts the routine from its first drill at the given difficulty.
	public void StartGame(Routine inRoutine, GameManager.Difficulty inDifficulty)
	{
		mCurrentRoutine = inRoutine;
		// Restart sets the index to -1, so the drill fetched next is the first one, and the
		// routine must have at least one drill. The index itself is not advanced here.
		inRoutine.Restart(inDifficulty);

		RoutineDrill drill = inRoutine.GetNextRoutineDrill(inRoutine.pCurrentDrillIndex);
		GameManager.mDrillId = drill._DrillID;
		GameManager.mIsSkybox = DrillData.ValidateSkyBoxLocations(drill._DrillID);
		// The level name is looked up in DrillData.mDrillLevels by drill id.
		RsResourceManager.LoadLevel(DrillData.mDrillLevels[(int)drill._DrillID]);
	}
}
