// Stand-in for the engine's audio types (not the real engine): they keep their state and sound nothing.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
	}

}
