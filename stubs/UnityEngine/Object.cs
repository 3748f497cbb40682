// Stand-in for the engine's object model (not the real engine): Object, Component, Behaviour and the script attributes.
using System;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		internal bool mDead;
		string mName = "";

		public virtual string name { get { return mName; } set { mName = value; } }

		internal Object Copy() { return (Object)MemberwiseClone(); }
		internal static bool Live(Object o) { return (object)o != null && !o.mDead; }

		public static bool operator ==(Object x, Object y) { return Live(x) || Live(y) ? (object)x == y : true; }
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return Live(o); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { if ((object)obj != null) World.sDestroy.Add(obj); }
		public static void DestroyImmediate(Object obj) { if ((object)obj != null) World.Kill(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject g = obj as GameObject ?? (obj as Component)?.mGo;
			if ((object)g != null)
				g.mKeep = true;
		}
		public static Object Instantiate(Object original) { return World.Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return World.Clone(original, true, position, rotation); }
		public static Object[] FindObjectsOfTypeAll(Type type) { return World.FindAll(type); }
		public static Object FindObjectOfType(Type type) { return World.sComps.Find(c => !c.mDead && c.mGo.mActive && type.IsInstanceOfType(c)); }
	}

	public class Component : Object
	{
		internal GameObject mGo;
		internal bool mAwake, mOn, mStarted;

		public override string name { get { return mGo.name; } set { mGo.name = value; } }
		public GameObject gameObject { get { return mGo; } }
		public Transform transform { get { return mGo.mTransform; } }
		public Animation animation { get { return mGo.animation; } }
		public AudioSource audio { get { return mGo.audio; } }
		public Camera camera { get { return mGo.camera; } }
		public Collider collider { get { return mGo.collider; } }
		/// <summary>
		/// There is no renderer or light shortcut on Component in this stub, though GameObject has
		/// both; Unity's Component offers them too.
		/// </summary>
		public Rigidbody rigidbody { get { return mGo.rigidbody; } }

		public Component GetComponent(Type type) { return mGo.GetComponent(type); }
		public Component GetComponent(string type) { return mGo.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return mGo.GetComponent<T>(); }
		public Component GetComponentInChildren(Type type) { return mGo.GetComponentInChildren(type); }
		public Component[] GetComponentsInChildren(Type type) { return mGo.GetComponentsInChildren(type); }
		public void SendMessage(string name, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { mGo.SendMessage(name, value, options); }
		public void BroadcastMessage(string name, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { mGo.BroadcastMessage(name, value, options); }
		public void BroadcastMessage(string name, SendMessageOptions options) { mGo.BroadcastMessage(name, null, options); }
		public void SendMessageUpwards(string name, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { World.Message(mGo, name, value, options, -1); }
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled != value)
				{
					mEnabled = value;
					World.Refresh(this);
				}
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type mType;
		/// <summary>
		/// Only one required type fits in each attribute here; Unity's RequireComponent also has
		/// constructors for two or three types.
		/// </summary>
		public RequireComponent(Type requiredComponent) { mType = requiredComponent; }
	}

	public sealed class ExecuteInEditMode : Attribute { }
}
