// Stand-in for the engine's MonoBehaviour and coroutine types (not the real engine); the scheduling is in World.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return World.StartRoutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			IEnumerator e = World.Call(this, methodName, value) as IEnumerator;
			// No IEnumerator gives null here without a message; Unity logs that the coroutine
			// couldn't be started.
			return e == null ? null : World.StartRoutine(this, e, methodName);
		}

		public void StopCoroutine(string methodName) { World.StopRoutines(this, methodName); }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mBody;
		internal string mName;
		internal int mFrame;
		internal double mTime;
		internal bool mEnd, mDone;
		internal Coroutine mChild;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
