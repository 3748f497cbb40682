/// <summary>
/// Shared enums for game, menu and play-mode states, avatar control and character choice, and
/// serve, bump and set results.
/// </summary>
public enum AnimObject
{
	PLAYER_AVATAR,
	JUMPEE_NPC,
	BRAVILIX
}

public enum AvAvatarControlMode
{
	KEYBOARD,
	MOUSE	,
	BOTH	,
	NONE	,
}

/// <summary>
/// These values differ from ServeResult's same-named members (0 and 1 here, 2 and 3 there), so an
/// integer cast between them changes meaning.
/// </summary>
public enum BumpResult
{
	OVERNET_WRONG_DIR=0, 
	OVERNET_CORRECT_DIR, 
	MISSED
}

public enum GamePlayMode
{ 
	NONE, 
	ROUTINE, 
	QUICK_PLAY 
}

public enum GameState
{
	UNKNOWN =0, 
	PRE_GAME, 
	GAME, 
	GAME_PAUSE, 
	POST_GAME
}

public enum GestureDirectionDup 
{
	SETUP_SERVE,
	RIGHT,	
	LEFT,	
	MIDDLE,	
	END
}

public enum MenuState
{	
	INVALID = 0,
	MAINMENU,
	PLAYERSMENU,
	SELECTION,
	DRILLS,
	DRILLSUBMENU,
	PROFILES,
	HIGHSCORES,
	ACHIEVEMENTS,	
	ROUTINES,
	ROUTINEDIFFICULTY,
	LOCATIONS,
	OPTIONS,
	CREDITS
}

public enum ServeResult
{
	ON_NET=0, 
	ON_SAME_COURT, 
	OVERNET_WRONG_DIR, 
	OVERNET_CORRECT_DIR, 
	NOT_SERVED
}

public enum SetResult
{
	WRONG_TIMING=0, 
	WRONG_DIR, 
	CORRECT_DIR
}

/// <summary>
/// Zero, the default, is WAITING; NONE is last.
/// </summary>
public enum VBState
{
	WAITING=0,
	SERVE,
	BUMP,
	SET,
	PRE_TOSS,
	TOSS,
	FINISH,
	SPIKE,
	NONE
}
