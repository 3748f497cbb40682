/*
 * Plain serializable record of play statistics; best score starts at -1.
 */
using System;
using System.Xml.Serialization;

[System.Serializable]
public class GameData
{
	public int mBestScore = -1;
	public int mPlayCount = 0;
	public int mPlayTime = 0;
	public int mTotalCalories = 0;
}
