// Stand-in for the engine's legacy animation (not the real engine): every clip asked for is a blank clip of one
// second; playing states advance with the frames and a clip played once stops and rewinds at its end.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, ClampForever = 8 }
	public enum QueueMode { PlayNow = 2 }

	public class TrackedReference
	{
		public static bool operator ==(TrackedReference x, TrackedReference y) { return (object)x == y; }
		public static bool operator !=(TrackedReference x, TrackedReference y) { return (object)x != y; }
		public static implicit operator bool(TrackedReference x) { return (object)x != null; }
	}

	public sealed class AnimationState : TrackedReference
	{
		internal bool mPlaying;
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public float length { get { return 1f; } }
		public float normalizedTime { get { return time / length; } }
	}

	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> mStates = new Dictionary<string, AnimationState>();
		WrapMode mWrap;

		public WrapMode wrapMode
		{
			set
			{
				mWrap = value;
				foreach (AnimationState s in mStates.Values)
					s.wrapMode = value;
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!mStates.TryGetValue(name, out s))
					mStates[name] = s = new AnimationState { wrapMode = mWrap };
				return s;
			}
		}

		/// <summary>
		/// Stops every other state whatever its layer and returns true for any name, unlike Unity,
		/// which stops only the same layer and gives false for a missing clip.
		/// </summary>
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			foreach (AnimationState o in mStates.Values)
				if (o != s)
					Stop(o);
			if (!s.mPlaying)
			{
				s.time = 0f;
				s.mPlaying = true;
			}
			return true;
		}

		/// <summary>
		/// Starts at once with no blend, unlike Unity, which fades over fadeLength.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			Play(animation);
			return this[animation];
		}

		public bool IsPlaying(string name)
		{
			AnimationState s;
			return mStates.TryGetValue(name, out s) && s.mPlaying;
		}

		public void Stop()
		{
			foreach (AnimationState s in mStates.Values)
				Stop(s);
		}

		public void Stop(string name)
		{
			AnimationState s;
			if (mStates.TryGetValue(name, out s))
				Stop(s);
		}

		static void Stop(AnimationState s)
		{
			s.mPlaying = false;
			s.time = 0f;
		}

		internal void Advance(float dt)
		{
			foreach (AnimationState s in mStates.Values)
				if (s.mPlaying)
				{
					s.time += dt * s.speed;
					if ((s.wrapMode == WrapMode.Default || s.wrapMode == WrapMode.Once) && (s.time >= s.length || s.time < 0f))
						Stop(s);
				}
		}
	}
}
