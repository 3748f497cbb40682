/*
 * The avatar parts of a profile, saved with it: per part type the geometries, textures and texture
 * offsets chosen in the avatar creator. An asset is named "bundle/asset", the bundle lying under
 * AvPart.DATA_LOCATION; "NULL" names no part (a removed hat) and "__EMPTY__" leaves the avatar's
 * own. A part type the data lacks takes the default parts (SetDefault). Init loads every named
 * asset, then dresses the avatar and sets pIsInitialized. The statics also hold the fixed facts of
 * each part type: its store category, whether its mesh is swapped in place, and its bones.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class AvatarData
{
	public const string EMPTY = "__EMPTY__";
	public const string HEAD_BONE = "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con";

	// Category ID of a type is its index here plus one, so 0 means not found.
	private static string[] mPartTypes = new string[] { "Eyes", "Mouth", "Skin", "Feet", "Hair", "Hat", "Head", "Legs", "Top" };
	// Skinned parts whose bones carry other parts: their mesh is swapped, the instance stays.
	private static string[] mMeshSwapTypes = new string[] { "Head", "Legs", "Top" };

	private static AvatarData mDefault = new AvatarData();

	private AvatarDataPart[] mParts;

	[NonSerialized]
	private GameObject mAvatar;
	[NonSerialized]
	private bool mIsInitialized;
	[NonSerialized]
	private bool mRequesting;
	[NonSerialized]
	private Dictionary<string, UnityEngine.Object> mAssets;
	[NonSerialized]
	private List<string> mWaiting;

	[XmlElement("Part")]
	public AvatarDataPart[] pParts
	{
		get { return mParts; }
		set { mParts = value; }
	}

	public bool pIsInitialized
	{
		get { return mIsInitialized; }
	}

	public static void SetDefault(byte[] inData)
	{
		mDefault = UtSerialization.DeserializeBinary<AvatarData>(inData);
	}

	public static AvatarData CreateDefault()
	{
		AvatarData data = new AvatarData();
		MakeDefault(data);
		return data;
	}

	public static void MakeDefault(AvatarData inData)
	{
		inData.mParts = null;
		if (mDefault.mParts != null)
		{
			foreach (AvatarDataPart part in mDefault.mParts)
			{
				inData.AddPart(CopyPart(part));
			}
		}
	}

	public static int GetCategoryID(string inPartType)
	{
		return Array.IndexOf(mPartTypes, inPartType) + 1;
	}

	public static bool IsMeshSwap(string inPartType)
	{
		return Array.IndexOf(mMeshSwapTypes, inPartType) != -1;
	}

	public static string GetParentBone(string inPartType, int inIndex)
	{
		switch (inPartType)
		{
			case "Top":
				return "Legs/Root_J";
			case "Head":
			case "Hair":
			case "Hat":
				return HEAD_BONE;
			case "Feet":
				return (inIndex == 0) ? "Legs/Root_J/Hip_J/L_Thigh_J/L_Knee_J/L_Ank_Con" : "Legs/Root_J/Hip_J/R_Thigh_J/R_Knee_J/R_Ank_Con";
		}
		return "";
	}

	private static string GetInstanceName(string inPartType, int inIndex)
	{
		if (inPartType == "Feet")
		{
			return (inIndex == 0) ? "FootL" : "FootR";
		}
		return inPartType;
	}

	public static Transform GetPartInstance(GameObject inAvatar, string inParentBone, string inInstanceName)
	{
		return inAvatar.transform.Find(inParentBone == "" ? inInstanceName : inParentBone + "/" + inInstanceName);
	}

	// Swaps the mesh of an existing instance of a mesh-swap part; otherwise replaces the instance
	// with a new one of the geometry's prefab (none when the geometry has no prefab).
	public static void ApplyAvatarGeometry(GameObject inAvatar, AvPart.Geometry inGeometry, string inParentBone, string inInstanceName, bool inMeshSwap)
	{
		Transform old = GetPartInstance(inAvatar, inParentBone, inInstanceName);
		if (inMeshSwap && old != null && inGeometry._Prefab != null)
		{
			SkinnedMeshRenderer r = AvPart.Geometry.FindRenderer(old) as SkinnedMeshRenderer;
			r.sharedMesh = inGeometry.pMesh;
			r.materials = inGeometry.pMaterials;
			return;
		}
		if (old != null)
		{
			old.parent = null;
			UnityEngine.Object.Destroy(old.gameObject);
		}
		Transform inst = inGeometry.Instantiate();
		if (inst != null)
		{
			inst.name = inInstanceName;
			inst.parent = (inParentBone == "") ? inAvatar.transform : inAvatar.transform.Find(inParentBone);
			inst.localPosition = Vector3.zero;
			inst.localRotation = Quaternion.identity;
		}
	}

	// Skin is one global texture; Eyes and Mouth are layers of the head's material (index 0 open,
	// 1 closed); a part's textures go one to a geometry instance, the last repeating, and its
	// offsets place the eyes (0) and mouth (1) layers. With no instance given, every instance of
	// the part on the avatar is styled.
	public static void ApplyAvatarStyle(GameObject inAvatar, string inPartType, Texture[] inTextures, Vector3[] inOffsets, Transform inPartInstance)
	{
		if (inPartType == "Skin")
		{
			Shader.SetGlobalTexture(AvPart.SHADER_PROP_SKIN, inTextures[0]);
			return;
		}
		if (inPartType == "Eyes" || inPartType == "Mouth")
		{
			Transform head = GetPartInstance(inAvatar, GetParentBone("Head", 0), "Head");
			if (head == null)
			{
				return;
			}
			bool eyes = (inPartType == "Eyes");
			AvPart.Geometry.FindRenderer(head).material.SetTexture(eyes ? AvPart.SHADER_PROP_EYES : AvPart.SHADER_PROP_MOUTH, inTextures[0]);
			AvAvatarBlink blink = head.GetComponent(typeof(AvAvatarBlink)) as AvAvatarBlink;
			if (eyes && blink != null)
			{
				blink._EyesOpen = inTextures[0];
				blink._EyesClosed = inTextures[Mathf.Min(1, inTextures.Length - 1)];
			}
			return;
		}
		int count = (inPartType == "Feet") ? 2 : 1;
		for (int i = 0; i < count; i++)
		{
			Transform inst = (inPartInstance != null) ? inPartInstance : GetPartInstance(inAvatar, GetParentBone(inPartType, i), GetInstanceName(inPartType, i));
			Renderer r = (inst != null) ? AvPart.Geometry.FindRenderer(inst) : null;
			if (r == null)
			{
				continue;
			}
			foreach (Material mat in r.materials)
			{
				mat.SetTexture(AvPart.SHADER_PROP_PART, inTextures[Mathf.Min(i, inTextures.Length - 1)]);
			}
			for (int j = 0; inOffsets != null && j < inOffsets.Length && j < 2; j++)
			{
				r.material.SetTextureOffset((j == 0) ? AvPart.SHADER_PROP_EYES : AvPart.SHADER_PROP_MOUTH, new Vector2(inOffsets[j].x, inOffsets[j].y));
			}
			if (inPartInstance != null)
			{
				break;
			}
		}
	}

	public void SetGeometry(string inPartType, string inGeometry, int inIndex)
	{
		AvatarDataPart part = GetPart(inPartType);
		part.Geometries = SetAt(part.Geometries, inIndex, inGeometry);
	}

	public void SetStyleTexture(string inPartType, string inTexture)
	{
		SetStyleTexture(inPartType, inTexture, 0);
	}

	public void SetStyleTexture(string inPartType, string inTexture, int inIndex)
	{
		AvatarDataPart part = GetPart(inPartType);
		part.Textures = SetAt(part.Textures, inIndex, inTexture);
	}

	public void SetStyleOffset(string inPartType, Vector3 inOffset, int inIndex)
	{
		AvatarDataPart part = GetPart(inPartType);
		AvatarDataPartOffset[] offsets = part.Offsets ?? new AvatarDataPartOffset[0];
		int oldLength = offsets.Length;
		if (inIndex >= oldLength)
		{
			Array.Resize(ref offsets, inIndex + 1);
			for (int i = oldLength; i < offsets.Length; i++)
			{
				offsets[i] = new AvatarDataPartOffset();
			}
		}
		offsets[inIndex].X = inOffset.x;
		offsets[inIndex].Y = inOffset.y;
		offsets[inIndex].Z = inOffset.z;
		part.Offsets = offsets;
	}

	// Dresses the avatar once every asset the data names has loaded (or failed to); the part
	// types listed in its AvAvatarProperties._DontLoadParts are left alone.
	public void Init(GameObject inAvatar)
	{
		mAvatar = inAvatar;
		mIsInitialized = false;
		mAssets = new Dictionary<string, UnityEngine.Object>();
		mWaiting = new List<string>();
		foreach (string type in mPartTypes)
		{
			if (IsSkipped(type))
			{
				continue;
			}
			AvatarDataPart part = GetPart(type);
			List<string> names = new List<string>(part.Geometries ?? new string[0]);
			names.AddRange(part.Textures ?? new string[0]);
			foreach (string name in names)
			{
				if (IsAssetName(name) && !mAssets.ContainsKey(name))
				{
					mAssets[name] = null;
					mWaiting.Add(name);
				}
			}
		}
		mRequesting = true;
		foreach (string name in mWaiting.ToArray())
		{
			string[] path = name.Split('/');
			RsResourceManager.LoadAssetFromBundle(AvPart.DATA_LOCATION + path[0], path[1],
				new RsResourceEventHandler(this, "AssetEventHandler"), null);
		}
		mRequesting = false;
		if (mWaiting.Count == 0)
		{
			Build();
		}
	}

	public void AssetEventHandler(string inURL, RsResourceLoadEvent inEvent, float inProgress, object inObject)
	{
		if (inEvent == RsResourceLoadEvent.PROGRESS)
		{
			return;
		}
		string name = inURL.Substring(AvPart.DATA_LOCATION.Length);
		if (mWaiting.Remove(name))
		{
			mAssets[name] = inObject as UnityEngine.Object;
			if (mWaiting.Count == 0 && !mRequesting)
			{
				Build();
			}
		}
	}

	private void Build()
	{
		if (mAvatar != null)
		{
			foreach (string type in AvPart.mTypeNames)
			{
				if (!IsSkipped(type))
				{
					BuildPart(type);
				}
			}
			foreach (string type in AvPart.mSharedStyleNames)
			{
				if (!IsSkipped(type))
				{
					BuildPart(type);
				}
			}
		}
		mIsInitialized = true;
	}

	private void BuildPart(string inPartType)
	{
		AvatarDataPart part = GetPart(inPartType);
		for (int i = 0; part.Geometries != null && i < part.Geometries.Length; i++)
		{
			string name = part.Geometries[i];
			AvPart.Geometry geo = new AvPart.Geometry();
			geo._Name = name;
			geo._InstanceName = GetInstanceName(inPartType, i);
			geo._ParentBone = GetParentBone(inPartType, i);
			geo._Prefab = GetAsset(name) as Transform;
			if (geo._Prefab == null)
			{
				GameObject go = GetAsset(name) as GameObject;
				geo._Prefab = (go != null) ? go.transform : null;
			}
			// A geometry that failed to load leaves the avatar's own part.
			if (geo._Prefab != null || IsNull(name))
			{
				ApplyAvatarGeometry(mAvatar, geo, geo._ParentBone, geo._InstanceName, IsMeshSwap(inPartType));
			}
		}

		if (part.Textures == null || part.Textures.Length == 0 || !IsAssetName(part.Textures[0]))
		{
			return;
		}
		Texture[] textures = new Texture[part.Textures.Length];
		for (int i = 0; i < textures.Length; i++)
		{
			textures[i] = GetAsset(part.Textures[i]) as Texture;
		}
		Vector3[] offsets = null;
		if (part.Offsets != null)
		{
			offsets = new Vector3[part.Offsets.Length];
			for (int i = 0; i < offsets.Length; i++)
			{
				offsets[i] = new Vector3(part.Offsets[i].X, part.Offsets[i].Y, part.Offsets[i].Z);
			}
		}
		ApplyAvatarStyle(mAvatar, inPartType, textures, offsets, null);
	}

	private UnityEngine.Object GetAsset(string inName)
	{
		UnityEngine.Object asset;
		mAssets.TryGetValue(inName, out asset);
		return asset;
	}

	private bool IsSkipped(string inPartType)
	{
		AvAvatarProperties props = mAvatar.GetComponent(typeof(AvAvatarProperties)) as AvAvatarProperties;
		return props != null && props._DontLoadParts != null && Array.IndexOf(props._DontLoadParts, inPartType) != -1;
	}

	private static bool IsNull(string inName)
	{
		return inName.Equals("NULL", StringComparison.InvariantCultureIgnoreCase);
	}

	private static bool IsAssetName(string inName)
	{
		return inName != null && inName != EMPTY && inName.Contains("/");
	}

	private static string[] SetAt(string[] inArray, int inIndex, string inValue)
	{
		string[] array = inArray ?? new string[0];
		int oldLength = array.Length;
		if (inIndex >= oldLength)
		{
			Array.Resize(ref array, inIndex + 1);
			for (int i = oldLength; i < array.Length; i++)
			{
				array[i] = EMPTY;
			}
		}
		array[inIndex] = inValue;
		return array;
	}

	// The data's entry for a part type, added (from the defaults) when missing.
	private AvatarDataPart GetPart(string inPartType)
	{
		AvatarDataPart part = FindPart(mParts, inPartType);
		if (part == null)
		{
			AvatarDataPart def = FindPart(mDefault.mParts, inPartType);
			part = AddPart((def != null) ? CopyPart(def) : new AvatarDataPart(inPartType));
		}
		return part;
	}

	private static AvatarDataPart FindPart(AvatarDataPart[] inParts, string inPartType)
	{
		if (inParts != null)
		{
			foreach (AvatarDataPart part in inParts)
			{
				if (part.PartType == inPartType)
				{
					return part;
				}
			}
		}
		return null;
	}

	private AvatarDataPart AddPart(AvatarDataPart inPart)
	{
		int n = (mParts == null) ? 0 : mParts.Length;
		Array.Resize(ref mParts, n + 1);
		mParts[n] = inPart;
		return inPart;
	}

	private static AvatarDataPart CopyPart(AvatarDataPart inPart)
	{
		AvatarDataPart copy = new AvatarDataPart();
		copy.PartType = inPart.PartType;
		copy.Geometries = (inPart.Geometries == null) ? null : (string[])inPart.Geometries.Clone();
		copy.Textures = (inPart.Textures == null) ? null : (string[])inPart.Textures.Clone();
		if (inPart.Offsets != null)
		{
			copy.Offsets = new AvatarDataPartOffset[inPart.Offsets.Length];
			for (int i = 0; i < copy.Offsets.Length; i++)
			{
				copy.Offsets[i] = new AvatarDataPartOffset();
				copy.Offsets[i].X = inPart.Offsets[i].X;
				copy.Offsets[i].Y = inPart.Offsets[i].Y;
				copy.Offsets[i].Z = inPart.Offsets[i].Z;
			}
		}
		return copy;
	}
}
