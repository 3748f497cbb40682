// Stand-in for the engine's GameObject (not the real engine): components, activation, lookups and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComps = new List<Component>();
		internal Transform mTransform;
		internal bool mActive = true, mKeep, mAsset;

		/// <summary>
		/// Any int is kept as the layer in this stub; Unity's setter rejects a value outside 0 to
		/// 31 with an error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// A tag that is not defined is stored as given in this stub, unlike Unity, which raises an
		/// error for it.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			mAsset = World.sAsset > 0;
			(mAsset ? World.sAssets : World.sObjects).Add(this);
			mTransform = (Transform)AddComponent(typeof(Transform));
			foreach (Type t in components)
				AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return mTransform; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public bool active
		{
			get { return mActive; }
			set
			{
				if (mActive != value)
				{
					mActive = value;
					World.Activate(this);
				}
			}
		}

		public bool activeSelf { get { return mActive; } }
		public void SetActive(bool value) { active = value; }

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform t in mTransform.mChildren.ToArray())
				t.mGo.SetActiveRecursively(state);
		}

		// a leading '/' finds a root object only
		public static GameObject Find(string name)
		{
			bool root = name.StartsWith("/");
			name = name.TrimStart('/');
			int i = name.IndexOf('/');
			foreach (GameObject g in World.sObjects)
			{
				Transform t = g.mDead || g.name != (i < 0 ? name : name.Substring(0, i)) || root && g.mTransform.parent != null ? null : i < 0 ? g.mTransform : g.mTransform.Find(name.Substring(i + 1));
				if (t is not null && t.mGo.mActive)
					return t.mGo;
			}
			return null;
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.mType) is null)
					AddComponent(r.mType);
			return Add(type);
		}

		internal Component Add(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGo = this;
			mComps.Add(c);
			if (!mAsset)
				World.sComps.Add(c);
			World.Wake(c);
			return c;
		}

		public Component AddComponent(string className)
		{
			Type t = World.TypeNamed(className);
			return t == null ? null : AddComponent(t);
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComps)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in mComps)
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type)
						return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return mComps.FindAll(c => type.IsInstanceOfType(c)).ToArray(); }

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type);
			return all.Length > 0 ? all[0] : null;
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			Collect(type, includeInactive, list);
			return list.ToArray();
		}

		void Collect(Type type, bool inactive, List<Component> list)
		{
			if (!mActive && !inactive)
				return;
			foreach (Component c in mComps)
				if (type.IsInstanceOfType(c))
					list.Add(c);
			foreach (Transform t in mTransform.mChildren)
				t.mGo.Collect(type, inactive, list);
		}

		public void SendMessage(string name, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { World.Message(this, name, value, options, 0); }
		public void SendMessage(string name, SendMessageOptions options) { World.Message(this, name, null, options, 0); }
		public void BroadcastMessage(string name, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { World.Message(this, name, value, options, 1); }
		public void BroadcastMessage(string name, SendMessageOptions options) { World.Message(this, name, null, options, 1); }
	}
}
