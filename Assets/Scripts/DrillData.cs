/*
 * Holds the drill catalogue as parallel static arrays: mDrillLevels gives each drill's scene name
 * and mDrillNames its on-screen name at the same index. A DrillID value is used directly as the
 * index into these arrays, and the skybox and multiplayer lists mark subsets of drills for callers
 * to test.
 */
using UnityEngine;
using System.Xml.Serialization;

public class DrillData
{
    //***** use these values to predefine drill values *****
    public const uint MAX_DRILL_COUNT = 18;
    /// <summary>
    /// MAX_DRILL_COUNT matches the 18 entries of mDrillLevels and mDrillNames, so it has to be
    /// raised whenever a drill is appended to keep the counts in step with the arrays.
    /// </summary>
    public const uint MAX_ROUTINE_COUNT = 17;
    //  +++ add to total count     +++ add to routine count

    // *** create this array with all drill names
    public static string[] mDrillLevels = {  //----(1) add new drill names to this list.
                                    "BballLungePass",	// 0
									"BballShooting",	// 1
									"BBallCatching",	// 2
									"BBallBatting",		// 3
									"VolleyBallBump",	// 4
									"VolleyBallSet",	// 5
									"VolleyBallServe",	// 6
									"FootballRunBack",  // 7
									"FootballQBPass",	// 8
									"Boxing",			// 9
						            "RunningTrack",	    // 10
                                    "IceSkating",       // 11
                                    "TireDrillRun",     // 12
                                    "BicycleTrack",     // 13
                                    "FlyingRingRace",   // 14
                                    "StepAerobics",     // 15
                                    "BallDodge",        // 16
                                    "Pinball",           // 17
                                    //----(2) append new drill names to the end of this list. 
								   	};
    // Other data for the drill regarding name
    // each name should have a one to one mapping with the drillLevels list
    public static string[] mDrillNames = {"Lunge Pass",   // add name for the drill to be displayed on screen
										"3 Point Shot",
										"Baseball Catching",
										"Baseball Batting",
										"Volleyball Bump",
										"Volleyball Set",
										"Volleyball Serve",
										"Run Back Run",
										"QB Passing",		
										"Boxing",
                                        "Running Track",
										"Speed Skating",
										"Tire Run",
                                        "Bicycle Track",
                                        "Flying Race",
                                        "Step Aerobics",
										"Dodge Ball",
                                        "Pinball"
									  };

    //------------------------------SKYBOX DRILLS----------------------------------------------
    static private DrillID[] skyboxLocations = { DrillID.Running,
																 DrillID.IceSkating,
																 DrillID.BicycleTrack,
																 DrillID.FlyingRingRace,
                                                                 DrillID.BalPinball
															   };

    /// <summary>
    /// Entries are scene names as spelled in mDrillLevels (indices 15 and 17), not display names,
    /// so checks against this list must use the mDrillLevels string.
    /// </summary>
    static private string[] mDisableDrillsForMP = { "StepAerobics", "Pinball" };

    /// <summary>
    /// Returns the array itself, not a copy, so a caller that writes into it changes the shared
    /// catalogue.
    /// </summary>
    public static string[] pDrillLevels
    {
        get { return mDrillLevels; }
    }
    public static string[] pDisableDrillsForMP
    {
        get { return mDisableDrillsForMP; }
    }

    public static bool ValidateSkyBoxLocations(DrillID selectedDrill)
    {
        // Linear search over the short skybox list; true only when selectedDrill equals one of its
        // five DrillID entries.
        foreach (DrillID id in skyboxLocations)
        {
            if (selectedDrill == id)
                return true;
        }
        return false;
    }

    public static string GetDrillName(DrillID drillId)
    {
        // Casts the enum to int and uses it as the index into mDrillNames, so the DrillID value
        // must equal the drill's position in the list; a value of 18 or more throws
        // IndexOutOfRangeException.
        return mDrillNames[(int)drillId];
    }

}//end DrillData class
