// Stand-in for the engine's player loop (not the real engine): live objects, frames, messages, coroutines,
// destruction, Instantiate's copy and level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Each Step runs one frame over global lists of live objects and components. Input and a
	/// fixed-rate clock advance first. Then come Start, as many FixedUpdate and rigidbody steps as
	/// the accumulated time allows, Update, coroutines, animations, LateUpdate, queued destroys,
	/// OnGUI, end-of-frame coroutines and queued level loads; dead entries are pruned last.
	/// Messages reach scripts by reflection, cached per type, name and argument type. Awake waits
	/// while sDefer is above zero, so a level or an Instantiate copy wakes only once it is
	/// complete. Kill handles children before their parent.
	/// </summary>
	static class World
	{
		internal static readonly List<GameObject> sObjects = new List<GameObject>(), sAssets = new List<GameObject>();
		internal static readonly List<Component> sComps = new List<Component>();
		internal static readonly List<Object> sDestroy = new List<Object>();
		internal static readonly Dictionary<string, Action> sLevels = new Dictionary<string, Action>();
		internal static readonly List<string> sLevelNames = new List<string>();
		internal static List<KeyValuePair<string, int>> sLoads = new List<KeyValuePair<string, int>>();
		internal static string sFirst;
		internal static int sDefer, sAsset;
		static List<Component> sPending = new List<Component>();
		static readonly List<Coroutine> sRoutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> sMethods = new Dictionary<(Type, string, Type), MethodInfo>();
		static readonly object sNone = new object();
		static double sFixed;
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void Reset()
		{
			foreach (List<GameObject> list in new[] { sObjects, sAssets })
			{
				foreach (GameObject g in list)
				{
					g.mDead = true;
					foreach (Component c in g.mComps)
						c.mDead = true;
				}
				list.Clear();
			}
			sComps.Clear();
			sDestroy.Clear();
			sLoads.Clear();
			sPending.Clear();
			sRoutines.Clear();
			sFirst = null;
			sLevels.Clear();
			sLevelNames.Clear();
			sDefer = sAsset = 0;
			sFixed = 0;
			Application.loadedLevelName = "";
			Time.sFrame = 0;
			Time.sTime = Time.sLevel = 0;
			Time.sDelta = 1f / 60f;
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			Physics.gravity = new Vector3(0f, -9.81f, 0f);
			Input.Reset();
			ResetGameStatics();
		}

		// a restart runs the game's scripts afresh: their static fields go back to what their initializers give
		// (an initializer that needs another one's fields is run again after it)
		static void ResetGameStatics()
		{
			List<Type> types = new List<Type>(), game = new List<Type>();
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				if (a.GetName().Name == "Assembly-CSharp")
					foreach (Type t in a.GetTypes())
						if (!t.ContainsGenericParameters && !t.Name.StartsWith("<"))
							game.Add(t);
			// the initializers not run yet run first, while the fields they read still hold their values
			foreach (Type t in game)
				try
				{
					RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				}
				catch (TypeInitializationException)
				{
				}
			foreach (Type t in game)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly)
						f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				if (t.TypeInitializer != null)
					types.Add(t);
			}
			for (int n = -1; n != types.Count; )
			{
				n = types.Count;
				types.RemoveAll(t =>
				{
					try
					{
						Rerun(t.TypeInitializer);
						return true;
					}
					catch (Exception)
					{
						return false;
					}
				});
			}
		}

		// the runtime runs a type initializer once (invoking it through reflection again does nothing): a call to it
		// from a method of our own runs it again
		static void Rerun(ConstructorInfo init)
		{
			DynamicMethod m = new DynamicMethod("Rerun", null, Type.EmptyTypes, init.Module, true);
			ILGenerator il = m.GetILGenerator();
			il.Emit(OpCodes.Call, init);
			il.Emit(OpCodes.Ret);
			((Action)m.CreateDelegate(typeof(Action)))();
		}

		internal static void Step()
		{
			Input.NewFrame();
			Time.sFrame++;
			// Every frame lasts exactly timeScale/60 seconds, where Unity measures real elapsed
			// time. At timeScale 1 each frame adds 1/60 s, so the 0.02 s fixed step runs on five
			// frames out of every six.
			Time.sDelta = Time.timeScale / 60f;
			Time.sTime += Time.sDelta;
			// A non-looping AudioSource is stopped at the start of the next frame, while Unity
			// plays it until its clip ends.
			foreach (Component c in sComps)
				if (c is AudioSource s && !s.loop)
					s.Stop();
			Each("Start");
			for (sFixed += Time.sDelta; sFixed >= Time.fixedDeltaTime - 1e-6; sFixed -= Time.fixedDeltaTime)
			{
				Time.sInFixed = true;
				Each("FixedUpdate");
				foreach (Component c in sComps.ToArray())
					if (c.mOn && c is Rigidbody r)
						r.Step(Time.fixedDeltaTime);
				Time.sInFixed = false;
			}
			Each("Start");
			Each("Update");
			Routines(false);
			foreach (Component c in sComps.ToArray())
				if (c.mOn && c is Animation a)
					a.Advance(Time.deltaTime);
			Each("LateUpdate");
			Destroys();
			Each("OnGUI");
			Routines(true);
			Destroys();
			List<KeyValuePair<string, int>> loads = sLoads;
			sLoads = new List<KeyValuePair<string, int>>();
			foreach (KeyValuePair<string, int> l in loads)
				Load(l.Key, l.Value);
			sComps.RemoveAll(c => c.mDead);
			sObjects.RemoveAll(g => g.mDead);
			sRoutines.RemoveAll(r => r.mDone);
		}

		static void Each(string message)
		{
			bool start = message == "Start";
			foreach (Component c in sComps.ToArray())
				if (c.mOn && c.mStarted != start && c is MonoBehaviour)
				{
					c.mStarted = true;
					Send(c, message, null);
				}
		}

		// mode 0: LoadLevel, 1: LoadLevelAdditive, 2: the start (and Execute's restart) with the first level
		internal static void Load(string name, int mode)
		{
			if (name == null)
			{
				// the scripts start afresh in the first level: their initializers see it loaded
				Application.loadedLevelName = sFirst;
				ResetGameStatics();
			}
			name = name ?? sFirst;
			if (mode != 1)
			{
				foreach (GameObject g in sObjects.ToArray())
					if (!g.mDead && g.mTransform.mParent is null && (mode == 2 || !Kept(g)))
						Kill(g);
				Application.loadedLevelName = name;
				Time.sLevel = Time.sTime;
			}
			Action build;
			if (sLevels.TryGetValue(name, out build))
				EngineHost.Build(build);
			if (mode == 0)
				foreach (Component c in sComps.ToArray())
					if (c.mAwake && !c.mDead && c.mGo.mActive)
						Send(c, "OnLevelWasLoaded", sLevelNames.IndexOf(name));
		}

		static bool Kept(GameObject g)
		{
			if (g.mKeep)
				return true;
			foreach (Transform t in g.mTransform.mChildren)
				if (Kept(t.mGo))
					return true;
			return false;
		}

		// Awake once the object is active (held back while a level or a copy is being built), then OnEnable
		internal static void Wake(Component c)
		{
			if (c.mDead || c.mGo.mAsset)
				return;
			if (sDefer > 0 && !c.mAwake)
			{
				sPending.Add(c);
				return;
			}
			if (!c.mAwake && c.mGo.mActive)
			{
				c.mAwake = true;
				Send(c, "Awake", null);
			}
			Refresh(c);
		}

		internal static void EndDefer()
		{
			if (--sDefer > 0)
				return;
			List<Component> pending = sPending;
			sPending = new List<Component>();
			foreach (Component c in pending)
				Wake(c);
		}

		internal static void Refresh(Component c)
		{
			Behaviour b = c as Behaviour;
			bool on = !c.mDead && c.mAwake && c.mGo.mActive && (b is null || b.mEnabled);
			if (on != c.mOn)
			{
				c.mOn = on;
				if (on && c is AudioSource s && s.playOnAwake)
					s.Play();
				Send(c, on ? "OnEnable" : "OnDisable", null);
			}
		}

		internal static void Activate(GameObject g)
		{
			foreach (Component c in g.mComps.ToArray())
			{
				if (!g.mActive && c is MonoBehaviour m)
					StopRoutines(m, null);
				Wake(c);
			}
		}

		internal static void Kill(Object o)
		{
			if (o.mDead)
				return;
			GameObject g = o as GameObject;
			Component k = o as Component;
			if (g is not null)
			{
				g.mDead = true;
				foreach (Transform t in g.mTransform.mChildren.ToArray())
					Kill(t.mGo);
				foreach (Component c in g.mComps.ToArray())
					Drop(c);
				g.mTransform.mParent?.mChildren.Remove(g.mTransform);
			}
			else if (k is null)
				o.mDead = true;
			else if (!(k is Transform))
			{
				Drop(k);
				k.mGo.mComps.Remove(k);
			}
		}

		static void Drop(Component c)
		{
			if (c.mOn)
			{
				c.mOn = false;
				Send(c, "OnDisable", null);
			}
			if (c.mAwake)
				Send(c, "OnDestroy", null);
			c.mDead = true;
		}

		static void Destroys()
		{
			for (int i = 0; i < sDestroy.Count; i++)
				Kill(sDestroy[i]);
			sDestroy.Clear();
		}

		internal static bool Send(Component c, string name, object arg) { return c is MonoBehaviour m && Call(m, name, arg) != sNone; }

		// calls the script's method of that name (any access, the most derived declaration, 0 or 1 parameter; of two
		// overloads, the one that takes the argument)
		internal static object Call(MonoBehaviour b, string name, object arg)
		{
			MethodInfo m;
			if (!sMethods.TryGetValue((b.GetType(), name, arg?.GetType()), out m))
			{
				for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo[] all = Array.FindAll(t.GetMethods(All), x => x.Name == name && x.GetParameters().Length < 2);
					m = Array.Find(all, x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) ?? (all.Length > 0 ? all[0] : null);
				}
				sMethods[(b.GetType(), name, arg?.GetType())] = m;
			}
			if (m == null)
				return sNone;
			try
			{
				return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
			}
			catch (Exception e)
			{
				EngineHost.Report(e);
				return null;
			}
		}

		// dir 0: the object, 1: the object and its active children, -1: the object and its parents
		internal static void Message(GameObject g, string name, object arg, SendMessageOptions options, int dir)
		{
			bool got = false;
			for (GameObject o = g; o is not null; o = dir < 0 ? o.mTransform.mParent?.mGo : null)
				foreach (Component c in dir > 0 ? o.GetComponentsInChildren(typeof(MonoBehaviour)) : o.GetComponents(typeof(MonoBehaviour)))
					got |= Send(c, name, arg);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body, string name)
		{
			Coroutine c = new Coroutine { mOwner = owner, mBody = body, mName = name };
			sRoutines.Add(c);
			Resume(c);
			return c;
		}

		internal static void StopRoutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in sRoutines)
				if ((object)c.mOwner == owner && (name == null || c.mName == name))
					c.mDone = true;
		}

		static void Resume(Coroutine c)
		{
			object y;
			try
			{
				if (!c.mBody.MoveNext())
				{
					c.mDone = true;
					foreach (Coroutine p in sRoutines.ToArray())
						if (p.mChild == c && !p.mDone && Object.Live(p.mOwner))
							Resume(p);
					return;
				}
				y = c.mBody.Current;
			}
			catch (Exception x)
			{
				EngineHost.Report(x);
				c.mDone = true;
				return;
			}
			c.mEnd = y is WaitForEndOfFrame;
			c.mFrame = c.mEnd ? Time.sFrame : Time.sFrame + 1;
			c.mTime = y is WaitForSeconds w ? Time.sTime + w.mSeconds : 0;
			// as in the engine of the time, only a Coroutine is waited for: any other value, an IEnumerator too, is not
			// run and the routine goes on next frame
			c.mChild = y as Coroutine;
		}

		static void Routines(bool end)
		{
			foreach (Coroutine c in sRoutines.ToArray())
			{
				if (!Object.Live(c.mOwner))
					c.mDone = true;
				if (!c.mDone && c.mEnd == end && c.mFrame <= Time.sFrame && Time.sTime + 1e-5 >= c.mTime && (c.mChild == null || c.mChild.mDone))
					Resume(c);
			}
		}

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject g = original as GameObject ?? (original as Component)?.mGo;
			if (g is null)
			{
				Object o = original.Copy();
				o.name = original.name + "(Clone)";
				return o;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			EngineHost.Build(() =>
			{
				GameObject root = CopyTree(g, map);
				foreach (KeyValuePair<Object, Object> p in map)
					if (p.Key is Component)
						CopyFields(p.Key, p.Value, map, 0);
				root.name = g.name + "(Clone)";
				root.mTransform.position = place ? position : g.mTransform.position;
				root.mTransform.rotation = place ? rotation : g.mTransform.rotation;
			});
			return map[original];
		}

		static GameObject CopyTree(GameObject g, Dictionary<Object, Object> map)
		{
			GameObject n = new GameObject(g.name) { layer = g.layer, tag = g.tag, mActive = g.mActive };
			map[g] = n;
			map[g.mTransform] = n.mTransform;
			foreach (Component c in g.mComps)
				if (!(c is Transform))
					map[c] = n.Add(c.GetType());
			foreach (Transform t in g.mTransform.mChildren)
			{
				Transform k = CopyTree(t.mGo, map).mTransform;
				k.mParent = n.mTransform;
				n.mTransform.mChildren.Add(k);
			}
			return n;
		}

		// the engine's own fields are copied as they are; a script's public serializable fields are copied the way
		// the engine serializes them (arrays, lists and [Serializable] classes are new copies)
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				// Only public script fields qualify. A private field marked SerializeField, which
				// Unity copies, keeps the value the new component starts with.
				foreach (FieldInfo f in t.GetFields(All))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (engine || f.IsPublic && Serialized(f.FieldType)))
						f.SetValue(to, Copy(f.GetValue(from), map, engine ? -1 : depth));
			}
		}

		static bool Serialized(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serialized(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			Object k;
			if (v is Object o && map.TryGetValue(o, out k))
				return k;
			if (depth < 0 || v is null || v is Object || v is string || v.GetType().IsValueType)
				return v;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					b.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return b;
			}
			if (v is IList l)
			{
				IList m = (IList)Activator.CreateInstance(t);
				foreach (object e in l)
					m.Add(Copy(e, map, depth + 1));
				return m;
			}
			if (depth > 7)
				return null;
			object n = t.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, n, map, depth + 1);
			return n;
		}

		internal static Object[] FindAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (List<GameObject> list in new[] { sObjects, sAssets })
				foreach (GameObject g in list)
					if (!g.mDead)
					{
						if (type.IsInstanceOfType(g))
							found.Add(g);
						found.AddRange(g.GetComponents(type));
					}
			return found.ToArray();
		}

		internal static Type TypeNamed(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null && t.IsSubclassOf(typeof(Component)))
					return t;
			}
			return null;
		}
	}
}
