/*
 * Runs one tutorial at a time. A tutorial is a table of a table collection (UtTable text): one
 * record per step, tfText the line shown and tfTime the seconds it stays. StartTutorial refuses a
 * missing table, a play-once tutorial already played, and any tutorial of lower priority than
 * the one running; it returns whether the tutorial started. The runner object belongs to the
 * level, so a level change ends the tutorial too.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
	private static TutorialManager mInstance = null;
	private static List<string> mPlayed = new List<string>();

	private UtTable mTable = null;
	private int mPriority = 0;
	private int mStep = -1;
	private float mStepEnd = 0.0f;
	private string mText = "";

	public static bool StartTutorial(TextAsset inTables, string inName, bool inPlayOnce, int inPriority, GameObject inMsgObject)
	{
		if (inPlayOnce && mPlayed.Contains(inName))
		{
			return false;
		}
		if (mInstance != null && mInstance.mTable != null && mInstance.mPriority > inPriority)
		{
			return false;
		}
		Dictionary<string, UtTable> tables = new Dictionary<string, UtTable>();
		UtDataIO.TableCollectionResAssign(inTables.bytes, tables);
		UtTable table;
		if (!tables.TryGetValue(inName, out table))
		{
			return false;
		}
		if (mInstance == null)
		{
			mInstance = (TutorialManager)new GameObject("TutorialManager").AddComponent(typeof(TutorialManager));
		}
		mPlayed.Add(inName);
		mInstance.mTable = table;
		mInstance.mPriority = inPriority;
		mInstance.mStep = -1;
		mInstance.mStepEnd = 0.0f;
		return true;
	}

	public static void StopTutorials()
	{
		if (mInstance != null)
		{
			mInstance.mTable = null;
		}
	}

	void Update()
	{
		if (mTable == null || Time.time < mStepEnd)
		{
			return;
		}
		UtTable.Record rec = mTable.GetRecord(++mStep);
		if (rec.Exists())
		{
			mText = (string)rec["tfText"];
			mStepEnd = Time.time + (float)rec["tfTime"];
			return;
		}
		mTable = null;
	}

	void OnGUI()
	{
		if (mTable != null)
		{
			GUI.Label(new Rect(20.0f, Screen.height - 80.0f, Screen.width - 40.0f, 60.0f), mText);
		}
	}
}
