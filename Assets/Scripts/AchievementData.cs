/*
 * Holds gold, silver and bronze thresholds for each drill's score, calories and play time, along
 * with the coin textures, and finds a drill's entry. Drills numbered 18 or above are looked up
 * through RoutineData's instance instead.
 */
using UnityEngine;

public class AchievementData : MonoBehaviour {

	public enum Achievements { 
		GOLD,
		SILVER, 
		BRONZE, 
		NONE 
	}
	
	public enum GoalType { 
		CALORIES, 
		SCORE, 
		PLAYTIME, 
		NONE 
	}

	[System.Serializable]
	public class Goals {
		public int _Gold;
		public int _Silver;
		public int _Bronze;
	}
	
	[System.Serializable]
	public class GameInfo {
		public DrillID _Drill;
		public Goals _Score;
		public Goals _Calories;
		public Goals _PlayTime;
	}
	
	[System.Serializable]
	public class CoinTextures {
		public Texture _Gold;
		public Texture _Silver;
		public Texture _Bronze;
	}
	
	public GameInfo[] _GameInfo;
	public CoinTextures _CoinTextures;
	
    public GameInfo GetGameInfo(DrillID drill)
    {
		// Routine achievements are stored elsewhere
		if( (uint)drill >= 18) {
			return RoutineData.pInstance.GetGameInfo(drill);
		}
		
        // A linear scan that skips null slots and returns the first entry for the drill, or null
        // when there is none.
        foreach (var game in _GameInfo)
        {
            if (game != null && game._Drill == drill)
            {
				return game;
            }
        }
		
		return null;
    }
	
	void Awake() {
		// Keeps this object alive across scene loads.
		DontDestroyOnLoad(this);
	}
}
