/*
 * Models one avatar body part as a list of variations, each carrying geometry and a container of
 * styles (texture sets), built either from UtTable records or from store items. Adding variations
 * or styles grows their arrays one slot at a time and broadcasts an event through an
 * EventHandlerList. Variation.Load and Style.Load queue bundle downloads through RsResourceManager
 * and track pending asset ids. Each steps from NOT_LOADED through LOADING_PREP and LOADING to
 * READY as load callbacks clear that list. Getters for icons, textures and geometry return data
 * only once READY, and then pull the assets out of the loaded bundles on first use. A Variation
 * listens to its own STYLE_ADDED events so that a default style, fetched later from a list table,
 * gets loaded when it arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//-----------------------------------------------------------------------
[System.Serializable]
public partial class AvPart
{
	public const string SHADER_PROP_EYES = "_MainTex2";
	public const string SHADER_PROP_MOUTH = "_MainTex3";
	public const string SHADER_PROP_SKIN = "_MultiLayerGlobal";
	public const string SHADER_PROP_PART = "_MainTex";
	/// <summary>
	/// Prefix put in front of bundle names taken from table records; store-item paths already carry
	/// their bundle path and never use it.
	/// </summary>
	public const string DATA_LOCATION = "RS_SHARED/";
	
	/// <summary>
	/// The same names appear as literals in the _Name checks below, such as the "Feet" special
	/// cases and the "Head" test on instance names.
	/// </summary>
	public static string[] mTypeNames = new string[]{ "Legs", "Top", "Head", "Hair", "Hat", "Feet" };
	public static string[] mSharedStyleNames = new string[]{ "Eyes", "Mouth", "Skin" };

	public string _Name = "";
	public string _PickAnimation = "";
	/// <summary>
	/// When false, both SwapMesh overloads return false without touching the renderer.
	/// </summary>
	public bool _MashSwapEnabled = false;
	
	public AudioClip _PickSound = null;
	public AvPart.Variation[] _Variations = null;

	private UtTable.Record mPartRecord;
	private ItemsInStoreDataItemsAtStoreItem mPartItem;
	public UtTable.Record pPartRecord
	{
		get { return mPartRecord; }
		// Stores a new Record constructed from the given one, not the caller's instance.
		set { mPartRecord = new UtTable.Record(value); }
	}
	
	public ItemsInStoreDataItemsAtStoreItem pPartItem
	{
		get { return mPartItem; }
		set { mPartItem = value; }
	}
	
	/// <summary>
	/// Listeners for VARIATION_ADDED, raised by both AddVariation overloads after a new variation
	/// is appended.
	/// </summary>
	public EventHandlerList mEventDelegate = new EventHandlerList();
	public delegate void EventHandler(EventType inType, string inName, object inData);
	
	public enum EventType
	{
		STYLE_ADDED,
		VARIATION_ADDED,
	}
	public class EventHandlerList : List<EventHandler>
	{
		public EventHandlerList()
		{
		}
		/// <summary>
		/// Skips a handler equal to one already held; delegate equality compares target and method,
		/// so wrapping the same instance method twice is still a duplicate.
		/// </summary>
		public void AddEvent(EventHandler inHandler)
		{
			foreach (EventHandler ev in this)
			{
				if (inHandler.Equals(ev))
					return;
			}
			Add(inHandler);
		}
		/// <summary>
		/// Calls handlers in the order they were added; null entries are logged and left in place.
		/// A handler must not add to or remove from this list while it runs, because List
		/// enumeration throws on modification.
		/// </summary>
		public void SendEvent(EventType inType, string inName, object inData)
		{
			foreach (EventHandler ev in this)
			{
				if (ev != null)
					ev(inType, inName, inData);
				else
					Debug.Log("NOTE: EVENT HANDLER IS NULL!");
			}
		}
	}

	/// <summary>
	/// Returns the parent bone path for geometry slot inIndex, read from the part record's tfParent
	/// array. It returns "" when the field is missing, the index is past the array, or the element
	/// is null. Without a part record it falls back to fixed paths chosen by _Name; names not
	/// listed give "".
	/// </summary>
	public string xGetParentBone(int inIndex)
	{
		Debug.LogError("Bad Idea");
		string bone = "";
		if (mPartRecord != null)
		{
			int fld = mPartRecord.pTable.GetFieldIndex("tfParent");
			if (fld != -1)
			{
				int sze = mPartRecord.GetArraySize(fld);
				if (inIndex < sze)
				{
					bone = mPartRecord.GetArrayElementValue<string>(fld, inIndex);
					if (bone == null)
						bone = "";
				}
			}
		}
		else
		{
			// MAKE SOMETHING UP
			if (_Name == "Legs")
				bone = "";
			else
			if (_Name == "Top")
				bone = "Legs/Root_J";
			else
			if (_Name == "Head")
				bone = "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con";
			else
			if (_Name == "Hair")
				bone = "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con";
			else
			if (_Name == "Hat")
				bone = "Legs/Root_J/Top/Root_Con/Spine01_J/Spine02_J/Spine03_J/Neck_J/Head_Con";
			else
			if (_Name == "Feet")
			{
				// Feet is the only two-slot part here: index 0 gives the left ankle path and any
				// other index gives the right.
				if (inIndex == 0)
					bone = "Legs/Root_J/Hip_J/L_Thigh_J/L_Knee_J/L_Ank_Con";
				else
					bone = "Legs/Root_J/Hip_J/R_Thigh_J/R_Knee_J/R_Ank_Con";
			}
		}
		return bone;
	}

    //-----------------------------------------------------------------------
    public void SetupVariations(UtTable inTable)
	{
		// Each record goes through AddVariation, so records whose tfIcon matches an existing
		// variation are skipped.
		foreach( UtTable.Record rec in inTable)
		{
			AddVariation(rec);
		}
	}
	
	//---------------------------------------------------------------
	public AvPart.Variation AddVariation(UtTable.Record inRecord)
	{
		// The tfIcon value doubles as the variation's lookup name; if a variation with that name
		// exists, it is returned unchanged and no event is sent.
		string name = (string)inRecord["tfIcon"];
		AvPart.Variation variation = FindVariation(name);
		if (variation == null)
		{
			variation = new AvPart.Variation();
			variation._Name = name;
			variation._UnlockLevel =  (int)inRecord["tfUnlock"];
			variation.pVariationRecord = inRecord;
			
			// SETUP GEOMETRY
			int fld = inRecord.pTable.GetFieldIndex("tfGeo");
			int sze = inRecord.GetArraySize(fld);
			if (sze > 0)
			{
				// BUILD PARENT BONES
				int fldP = -1;
				int szeP = 0;
				// With no part record, fldP stays -1 and every geometry keeps the default ""
				// parent bone.
				if (mPartRecord != null)
				{
					fldP = mPartRecord.pTable.GetFieldIndex("tfParent");
					if (fldP != -1)
						szeP = mPartRecord.GetArraySize(fldP);
				}
				variation._Geometry = new AvPart.Geometry[sze];
				for (var ii = 0; ii < variation._Geometry.Length; ii++)
				{
					variation._Geometry[ii] = new AvPart.Geometry();
					variation._Geometry[ii]._Name = inRecord.GetArrayElementValue<string>(fld, ii);
					// For Feet, slot 0 is named FootL and every later slot FootR, matching
					// Geometry.FOOT_LEFT_INDEX and FOOT_RIGHT_INDEX; other parts use the part name
					// for every slot.
					if (_Name == "Feet")
					{
						if (ii == 0)
							variation._Geometry[ii]._InstanceName = "FootL";
						else
							variation._Geometry[ii]._InstanceName = "FootR";
					}
					else
						variation._Geometry[ii]._InstanceName = _Name;
					
					// Slots past the end of tfParent keep "" as parent; e.g. 2 tfGeo entries and 1
					// tfParent entry leave _Geometry[1]._ParentBone empty.
					if (fldP != -1 && ii < szeP)
						variation._Geometry[ii]._ParentBone = mPartRecord.GetArrayElementValue<string>(fldP, ii);
				}
			}
			
			// Grows the array by one; Array.Resize on a null array creates a one-element array, so
			// the first add gives length 1 and index 0.
			int index = 1;
			if (_Variations != null)
				index = _Variations.Length + 1;
			System.Array.Resize(ref _Variations, index);
			_Variations[index-1] = variation;
			
		  	if (mEventDelegate != null)
    			mEventDelegate.SendEvent(EventType.VARIATION_ADDED, _Name, variation);
		}
		return variation;
	}
	//-----------------------------------------------------------------------
	public AvPart.Variation AddVariation(ItemsInStoreDataItemsAtStoreItem item)
	{
		// Store-item counterpart of the record overload: IconName is the lookup name, and the
		// unlock level comes from AvPartAssets by ItemId.
		string name = item.IconName;
		AvPart.Variation variation = FindVariation(name);
		if (variation == null)
		{
			variation = new AvPart.Variation();
			variation._Name = name;
			variation._UnlockLevel =  AvPartAssets.GetItemUnlockLevel(item.ItemId);
			variation.pVariationRecord = null;
			variation.pVariationItem = item;
			
			int sze;
			
			// SETUP GEOMETRY
			if (item.AssetName != null && item.AssetName != "")
			{
				sze = 1;
				// A second slot exists only when the item's Part has a non-empty Geometry2; e.g.
				// Feet with Geometry2 gives FootL plus FootR, and without it only FootL.
				if (item.Part != null && item.Part.Geometry2 != null && item.Part.Geometry2.Length > 0)
					sze = 2;
				variation._Geometry = new AvPart.Geometry[sze];
				variation._Geometry[0] = new AvPart.Geometry();
				variation._Geometry[0]._Name = item.AssetName;
				
				if (sze == 2)
				{
					variation._Geometry[1] = new AvPart.Geometry();
					variation._Geometry[1]._Name = item.Part.Geometry2;
				}
				
				if (_Name == "Feet")
				{
					variation._Geometry[0]._InstanceName = "FootL";
					if (sze == 2)
						variation._Geometry[1]._InstanceName = "FootR";
				}
				else
				{
					variation._Geometry[0]._InstanceName = _Name;
					if (sze == 2)
						variation._Geometry[1]._InstanceName = _Name;
				}
				
				// Parent bones come from AvatarData by part name and slot index, not from a part
				// record.
				variation._Geometry[0]._ParentBone = AvatarData.GetParentBone(_Name, 0);
				if (sze == 2)
					variation._Geometry[1]._ParentBone = AvatarData.GetParentBone(_Name, 1);
			}
			
			int index = 1;
			if (_Variations != null)
				index = _Variations.Length + 1;
			System.Array.Resize(ref _Variations, index);
			_Variations[index-1] = variation;
			
		  	if (mEventDelegate != null)
    			mEventDelegate.SendEvent(EventType.VARIATION_ADDED, _Name, variation);
		}
		return variation;
	}

	//-----------------------------------------------------------------------
	//-----------------------------------------------------------------------
	public void LoadVariation(string inName)
	{
		// Unknown names are ignored; Variation.Load itself does nothing unless the variation is
		// still NOT_LOADED.
		AvPart.Variation variation = FindVariation(inName);
		if (variation != null)
		{
			variation.Load();
		}
	}
		
	//---------------------------------------------------------------
	public int VariationCount()
	{
		if (_Variations != null)
			return _Variations.Length;
		return 0;
	}

	//---------------------------------------------------------------
	public AvPart.Variation FindVariation(string inName)
	{
		// Linear search that returns the first non-null entry with an equal name; with several
		// equal names, only the earliest added is found.
		if (_Variations != null)
		{
			foreach (AvPart.Variation variation in _Variations)
			{
				if (variation != null && variation._Name == inName)
					return variation;
			}
		}
		return null;
	}

	//-----------------------------------------------------------------------
	public bool SwapMesh(Transform inPartInstance, string inVariationName, int inGeoIndex)
	{
		// The mesh swap needs the variation to be READY: pGeometry returns null before that, and
		// its first READY call loads any missing prefabs from their bundles.
		if (_MashSwapEnabled == false)
			return false;
		
		AvPart.Variation variation = FindVariation(inVariationName);
		if (variation == null)
			return false;

		AvPart.Geometry[] geometry = variation.pGeometry;
		if (geometry == null)
			return false;

		// An index at or past the geometry count returns false rather than throwing.
		if (inGeoIndex >= geometry.Length)
			return false;

		return SwapMesh(inPartInstance, geometry[inGeoIndex]);
	}

	//-----------------------------------------------------------------------
	public bool SwapMesh(Transform inPartInstance, AvPart.Geometry inGeometry)
	{
		if (_MashSwapEnabled == false)
			return false;
		
		// Replaces mesh and materials on the first SkinnedMeshRenderer found on the instance or
		// its children, reusing the existing bones and object.
		if (inGeometry == null || inPartInstance == null)
			return false;
		
		// Set instance to new mesh
		SkinnedMeshRenderer renderer = inPartInstance.GetComponentInChildren(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		renderer.sharedMesh = inGeometry.pMesh;
		// pMaterials builds its material copies once per Geometry, so every instance swapped to
		// this geometry receives the same cached copies.
		renderer.materials = inGeometry.pMaterials;
		return true;
	}

}

// ----------------------------------------------------------------------"
public partial class AvPart
{
	/// <summary>
	/// Synchronous loaders for assets named in a record field as "bundle/refId"; the bundle is
	/// fetched as DATA_LOCATION + bundle and the asset loaded from it by refId and type.
	/// </summary>
	public class AssetLoader
	{
		public static TYPE Load<TYPE>(UtTable.Record inRecord, string inField) where TYPE : UnityEngine.Object
		{
			// Only the first two '/' segments are used; e.g. "Hats/HatA" loads asset "HatA" from
			// bundle "RS_SHARED/Hats", and any third segment is ignored.
			string resId = (string)inRecord[inField];
			if (resId == null)
			{
				Debug.Log("WARNING: UNABLE TO GET DATA FROM FIELD: " + inField);
				return null;
			}
			
			// SPLIT OUT BUNDLE NAME AND REF ID NAME
			string[] resPath = resId.Split('/');    // should be [0] bundleName, [1] refId
			if (resPath == null)
			{
				Debug.LogError("ERROR: MALFORMED RESOURCE ID: " + resId);
				return null;
			}

			if (resPath.Length < 2)
			{
				Debug.LogError("ERROR: MALFORMED RESOURCE ID: " + resId);
				return null;
			}
			
			// FIRST FIND & LOAD THE CONTAINING BUNDLE	
			RsBundle bundle = (RsBundle)RsResourceManager.Load(DATA_LOCATION + resPath[0], null);
			if (bundle == null)
			{
				Debug.LogError("ERROR: ASSET BUNDLE NOT LOADED: " + resPath[0]);
				return null;
			}
			
			// CREATE ASSET INSTANCE FROM LOADED BUNDLE			
			TYPE instance = (TYPE)bundle.Load(resPath[1], typeof(TYPE));
			if (instance == null)
			{
				Debug.LogError("ERROR: ASSET NOT LOADED: " + resPath[1]);
				return null;
			}
			
			Debug.Log("ASSET LOADED: " + resPath[1]);
			return instance;
		}

		//-----------------------------------------------------------------------
		public static TYPE[] LoadArray<TYPE>(UtTable.Record inRecord, string inField) where TYPE : UnityEngine.Object
		{
			// FIND ARRAY FIELD
			int fldIndex = inRecord.pTable.GetFieldIndex(inField);
			if (fldIndex == -1)
			{
				Debug.Log("WARNING: FIELD DOES NOT EXIST: " + inField);
				return null;
			}
			
			// CHECK IF ARRAY HAS VALID DATA
			int fldSize = inRecord.GetArraySize(fldIndex);
			if (fldSize == 0)
			{
				Debug.Log("WARNING: FIELD DATA ARRAY HAS NO ELEMENTS: " + inField);
				return null;
			}
			
			// ALLOCATE ARRAY OF ASSET HANDLES
			TYPE[] assArray = new TYPE[fldSize];
			
			string resId;
			for (var ii = 0; ii < assArray.Length; ii++)
			{
				resId = inRecord.GetArrayElementValue<string>(fldIndex, ii);    // should be [0] bundleName, [1] refId
				if (resId == null)
				{
					Debug.LogError("ERROR: UNABLE TO GET DATA FROM ARRAY ELEMENT: " + ii + ", " + inField);
					return null;
				}
				
				// "NULL" (any case) or "" marks an intentionally empty slot; it stays null and the
				// loop goes on.
				if (resId.Equals("NULL", StringComparison.InvariantCultureIgnoreCase) || resId == "" )
				{
	            	Debug.Log("NOTE: NULL FIELD DATA FROM ARRAY ELEMENT: " + ii + ", " + inField);
					UtDebug.Assert(assArray[ii] == null, "DEFAULT TYPE IS NOT NULL!!!");
					continue;
				}
				
				// SPLIT OUT BUNDLE NAME AND REF ID NAME
				string[] resPath = resId.Split('/');    // should be [0] bundleName, [1] refId
				if (resPath == null)
				{
					Debug.LogError("ERROR: MALFORMED RESOURCE ID: " + resId);
					return null;
				}

				if (resPath.Length < 2)
				{
					Debug.LogError("ERROR: MALFORMED RESOURCE ID: " + resId);
					return null;
				}
				
				// FIRST FIND & LOAD THE CONTAINING BUNDLE	
				RsBundle bundle = (RsBundle)RsResourceManager.Load(DATA_LOCATION + resPath[0], null);
				if (bundle == null)
				{
					Debug.LogError("ERROR: ASSET BUNDLE NOT LOADED: " + resPath[0]);
					return null;
				}
				
				// CREATE ASSET INSTANCE FROM LOADED BUNDLE			
				assArray[ii] = (TYPE)bundle.Load(resPath[1], typeof(TYPE));
				if (assArray[ii] == null)
				{
					Debug.LogError("ERROR: ASSET NOT LOADED: " + resPath[1]);
					return null;
				}

            	Debug.Log("ASSET LOADED: " + resPath[1]);
			}
			return assArray;
		}
	}
}

public partial class AvPart
{
	/// <summary>
	/// Load lifecycle shared by Variation and Style: LOADING_PREP while loads are being queued,
	/// LOADING while callbacks are outstanding, READY once every pending asset has reported.
	/// </summary>
	public enum State
	{
		NOT_LOADED,
		LOADING_PREP,
		LOADING,
		READY,
	}
}

public partial class AvPart // STYLE
{
	// PER VARIATION STYLE
	[System.Serializable]
	public class Style
	{
		/// <summary>
		/// OPEN_INDEX and CLOSED_INDEX select the texture slot passed to
		/// AvatarData.SetStyleTexture; the PRESET_* values index the five-slot _Presets array built
		/// for store items.
		/// </summary>
		public const int OPEN_INDEX  = 0;
		public const int CLOSED_INDEX = 1;
		public const int PRIMARY_INDEX = 0;

		public const int EYES_OFFSET_INDEX = 0;
		public const int MOUTH_OFFSET_INDEX = 1;
		
		public const int PRESET_EYES_OPEN_INDEX = 0;
		public const int PRESET_EYES_CLOSED_INDEX = 1;
		public const int PRESET_MOUTH_OPEN_INDEX = 2;
		public const int PRESET_MOUTH_CLOSED_INDEX = 3;
		public const int PRESET_SKIN_INDEX = 4;

		public String _Name = "";
		public Texture _Icon;
		public Texture[] _Textures;
		public Texture[] _Presets;
		public Vector3[] _Offsets;
		
		/// <summary>
		/// Each flag is set before its load runs, so a failed load is not retried and the getter
		/// keeps returning whatever the first attempt produced.
		/// </summary>
		private bool mTexturesLoaded;
		private bool mPresetsLoaded;
		private bool mOffsetsLoaded;
		
		public AvPart.State _State;
		public int _UnlockLevel = 1;
		/// <summary>
		/// Asset ids still waiting for their bundle; an entry is cleared when a completed URL
		/// contains its first '/' segment.
		/// </summary>
		protected List<string> mPendingAssets = new List<string>();

		/// <summary>
		/// Either the record or the store item feeds a style; the getters treat a non-null record
		/// as the record path and otherwise use pStyleItem.
		/// </summary>
		private UtTable.Record mxStyleRecord;
		private ItemsInStoreDataItemsAtStoreItem mStyleItem;
		
		public Style()
		{
			
		}
		
		
	    //-----------------------------------------------------------------------
		public Texture pIcon
		{
			// Returns null until READY, then loads and caches the icon: from the record's tfIcon
			// field, or from the bundle named by the item's IconName.
			get 
			{
				if (pState == AvPart.State.READY)
				{
					if (_Icon == null)
						if (pStyleRecord != null)
							_Icon = AssetLoader.Load<Texture>(pStyleRecord, "tfIcon");
						else
							_Icon = RsResourceManager.LoadAssetFromBundle(pStyleItem.IconName) as Texture;
					return _Icon;
				}
				return null;
			}
		}
		
		//-----------------------------------------------------------------------
		public Texture[] pTextures
		{
			get 
			{
                // Record styles load every tfTexture element; item styles get a one-element array
                // holding the "Style" texture. Unlike pPresets, asking before READY logs an error.
                if (pState == AvPart.State.READY)
                {
                    if (mTexturesLoaded == false)
                    {
                        mTexturesLoaded = true;
                        if (pStyleRecord != null)
                        {
                            _Textures = AssetLoader.LoadArray<Texture>(pStyleRecord, "tfTexture");
                        }
                        else
                        {
                            _Textures = new Texture[1];
                            _Textures[0] = LoadDBTexture("Style");
                        }
                    }
                    return _Textures;
                }
				Debug.LogError("Style not ready =" + _Name);
				return null;
			}
		}
		
		//-----------------------------------------------------------------------
		public Texture[] pPresets
		{
			get 
			{
				// Item styles fill the five slots in PRESET_* order: eyes open, eyes closed, mouth
				// open, mouth closed, skin. Record styles take the tfPreset array as stored.
				if (pState == AvPart.State.READY)
				{
					if (mPresetsLoaded == false)
					{
						mPresetsLoaded = true;
                        if (pStyleRecord != null)
                        {
                            _Presets = AssetLoader.LoadArray<Texture>(pStyleRecord, "tfPreset");
                        }
                        else
                        {
                            _Presets = new Texture[5];
                            _Presets[PRESET_EYES_OPEN_INDEX] = LoadDBTexture("EyesOpen"); ;
                            _Presets[PRESET_EYES_CLOSED_INDEX] = LoadDBTexture("EyesClosed");
                            _Presets[PRESET_MOUTH_OPEN_INDEX] = LoadDBTexture("MouthOpen");
                            _Presets[PRESET_MOUTH_CLOSED_INDEX] = LoadDBTexture("MouthClosed");
                            _Presets[PRESET_SKIN_INDEX] = LoadDBTexture("Skin");
                        }
					}
					return _Presets;
				}
				return null;
			}
		}
		
		public UtTable.Record pStyleRecord
		{
			get { return mxStyleRecord; }
			set
			{
				// Null clears the record; anything else is stored as a new Record constructed from
				// it.
				if (value == null)
					mxStyleRecord = null;
				else
					mxStyleRecord = new UtTable.Record(value);
			}
		}
		
		public ItemsInStoreDataItemsAtStoreItem pStyleItem
		{
			get { return mStyleItem; }
			set { mStyleItem = value; }
		}
		
		public AvPart.State pState
		{
			get { return _State; }
			set { _State = value; }
		}
		
		/// <summary>
		/// Locked while the required level is above the current one from AvPartAssets; e.g.
		/// _UnlockLevel 5 with current level 3 is locked, and level 5 unlocks it.
		/// </summary>
		public bool pLocked
		{
			get {
					return _UnlockLevel > AvPartAssets.GetUnlockLevel();
				}
		}

        /// <summary>
        /// Expects the item's texture name as three '/' segments. The first two form the bundle
        /// path and the third the asset name, e.g. "a/b/c" loads "c" from "a/b" and names the
        /// texture "c". Other segment counts or an empty name give null.
        /// </summary>
        Texture LoadDBTexture(string typeName)
        {
            string textureName = pStyleItem.GetTextureName(typeName);
            if (textureName.Length > 0)
            {
                string[] tex = textureName.Split('/');
                if (tex.Length == 3)
                {
                    Texture texture = RsResourceManager.LoadAssetFromBundle(tex[0] + "/" + tex[1], tex[2], null) as Texture;
                    texture.name = tex[2];
                    return texture;
                }
            }
            return null;
        }
		//-----------------------------------------------------------------------
		public void Load()
		{
			if (pState == AvPart.State.NOT_LOADED)
			{
				pState = State.LOADING_PREP;

                if (pStyleRecord != null)
                {
                    // Record ids are "bundle/refId", and the whole id is queued, so the handler
                    // matches on the bundle segment.
                    string resId = (string)pStyleRecord["tfIcon"];

                    string[] resPath = resId.Split('/');    // should be [0] bundleName, [1] refId
                    mPendingAssets.Add(resId);

                    string location = AvPart.DATA_LOCATION + resPath[0];
                    RsResourceManager.Load(location, new RsResourceEventHandler(this, "ResourceEventHandler"));

                    int fldIndex = pStyleRecord.pTable.GetFieldIndex("tfTexture");
                    int fldSize = pStyleRecord.GetArraySize(fldIndex);
                    for (int ii = 0; ii < fldSize; ii++)
                    {
                        resId = pStyleRecord.GetArrayElementValue<string>(fldIndex, ii);

                        // "NULL" or empty texture elements are neither loaded nor waited for.
                        if (resId.Equals("NULL", StringComparison.InvariantCultureIgnoreCase) || resId == "")
                            continue;

                        // SPLIT OUT BUNDLE NAME AND REF ID NAME
                        resPath = resId.Split('/');    // should be [0] bundleName, [1] refId
                        mPendingAssets.Add(resId);
                        location = AvPart.DATA_LOCATION + resPath[0];
                        RsResourceManager.Load(location, new RsResourceEventHandler(this, "ResourceEventHandler"));
                    }

                    // tfPreset is optional here and is skipped when the table lacks the field.
                    fldIndex = pStyleRecord.pTable.GetFieldIndex("tfPreset");
                    if (fldIndex != -1)
                    {
                        fldSize = pStyleRecord.GetArraySize(fldIndex);
                        for (int ii = 0; ii < fldSize; ii++)
                        {
                            resId = pStyleRecord.GetArrayElementValue<string>(fldIndex, ii);

                            if (resId.Equals("NULL", StringComparison.InvariantCultureIgnoreCase) || resId == "")
                                continue;

                            // SPLIT OUT BUNDLE NAME AND REF ID NAME
                            resPath = resId.Split('/');    // should be [0] bundleName, [1] refId
                            mPendingAssets.Add(resId);
                            location = AvPart.DATA_LOCATION + resPath[0];
                            RsResourceManager.Load(location, new RsResourceEventHandler(this, "ResourceEventHandler"));
                        }
                    }
                }
                else
                {
                    // Load icon
                    string[] iconp = pStyleItem.IconName.Split('/');
                    mPendingAssets.Add(iconp[1] + "/" + iconp[2]);
                    RsResourceManager.Load(iconp[0] + "/" + iconp[1], new RsResourceEventHandler(this, "ResourceEventHandler"));

                    if (pStyleItem.Part != null && pStyleItem.Part.IconName != null)
                    {
                        iconp = pStyleItem.Part.IconName.Split('/');
                        mPendingAssets.Add(iconp[1] + "/" + iconp[2]);
                        RsResourceManager.Load(iconp[0] + "/" + iconp[1], new RsResourceEventHandler(this, "ResourceEventHandler"));
                    }

                    // Load Textures
                    foreach (var tname in pStyleItem.Texture)
                    {
                        // Texture names without exactly three segments are not loaded and not
                        // waited for.
                        if (tname != null && tname.TextureName.Length > 0)
                        {
                            string[] texname = tname.TextureName.Split('/');
                            if (texname.Length == 3)
                            {
                                mPendingAssets.Add(texname[1] + "/" + texname[2]);
                                RsResourceManager.Load(texname[0] + "/" + texname[1], new RsResourceEventHandler(this, "ResourceEventHandler"));
                            }
                        }
                    }
                }
				
				// KICK OFF LOAD PROGRESS
				if (mPendingAssets.Count == 0)
					pState = State.READY;
				else
					pState = State.LOADING;
			}
		}
		
		//-----------------------------------------------------------------------
		// CALLBACKS
		//-----------------------------------------------------------------------
		public void ResourceEventHandler(string inURL, RsResourceLoadEvent inEvent, float inProgress, System.Object inObject)
		{
			if (inEvent == RsResourceLoadEvent.COMPLETE)
			{
				// The index advances only when nothing was removed, because RemoveAt shifts the
				// next entry into the current slot.
				for (int ii = 0; ii < mPendingAssets.Count;)
				{
					string[] ids = mPendingAssets[ii].Split('/');    // should be [0] bundleName, [1] refId
					if (inURL.Contains(ids[0]) == true)
					{
						mPendingAssets.RemoveAt(ii);
					}
					else
						ii++;
				}
				if (mPendingAssets.Count == 0)
					if ( pState != State.LOADING_PREP )
                        pState = State.READY;
			}
		}

        //--------------------------------------------------------------
        public void SaveStyleToAvatar(AvatarData avatarData, string partType)
        {
            // Writes the item's "Style" texture name, without path, into the avatar slot for
            // partType; an empty name is saved as the literal "NULL".
            string texRet = null;

            texRet = pStyleItem.GetTextureNameNoPath("Style");
            if (texRet.Length > 0)
            {
                avatarData.SetStyleTexture(partType, texRet);
            }
            else
            {
                avatarData.SetStyleTexture(partType, "NULL");
            }
        }

        //--------------------------------------------------------------
        public void SaveOffsetToAvatar(AvatarData avatarData, string partType)
        {
            // Copies the X and Y offsets of the open-eyes and open-mouth textures into offset
            // slots 0 and 1. Z stays 0, and a missing texture leaves that slot as the avatar
            // already had it.
            var texEyes = pStyleItem.FindTextureByTypeName("EyesOpen");
            var texMouth = pStyleItem.FindTextureByTypeName("MouthOpen");

            Vector3 vector = new Vector3(0.0f, 0.0f, 0.0f);

            if (texEyes != null)
            {
                vector.x = texEyes.OffsetX.Value;
                vector.y = texEyes.OffsetY.Value;
                avatarData.SetStyleOffset(partType, vector, EYES_OFFSET_INDEX);
            }

            if (texMouth != null)
            {
                vector.x = texMouth.OffsetX.Value;
                vector.y = texMouth.OffsetY.Value;
                avatarData.SetStyleOffset(partType, vector, MOUTH_OFFSET_INDEX);
            }
        }

        //--------------------------------------------------------------
        public void SavePresetToAvatar(AvatarData avatarData)
        {
            // Writes open textures to the default slot and closed ones to CLOSED_INDEX of the
            // shared Eyes and Mouth styles, plus Skin. Empty names are skipped, so the avatar
            // keeps its previous value for that slot.
            string texRet = null;

            texRet = pStyleItem.GetTextureNameNoPath("EyesOpen");
            if (texRet.Length > 0)
            {
                avatarData.SetStyleTexture("Eyes", texRet);
            }

            texRet = pStyleItem.GetTextureNameNoPath("EyesClosed");
            if (texRet.Length > 0)
            {
                avatarData.SetStyleTexture("Eyes", texRet, CLOSED_INDEX);
            }

            texRet = pStyleItem.GetTextureNameNoPath("MouthOpen");
            if (texRet.Length > 0)
            {
                avatarData.SetStyleTexture("Mouth", texRet);
            }

            texRet = pStyleItem.GetTextureNameNoPath("MouthClosed");
            if (texRet.Length > 0)
            {
                avatarData.SetStyleTexture("Mouth", texRet, CLOSED_INDEX);
            }

            texRet = pStyleItem.GetTextureNameNoPath("Skin");
            if (texRet.Length > 0)
            {
                avatarData.SetStyleTexture("Skin", texRet);
            }

        }
    }
}

//----------------
public partial class AvPart	// STYLE CONTAINER
{
	// STYLE CONTAINER
	[System.Serializable]
	public class StyleContainer
	{
		/// <summary>
		/// Styles in the order they were added; names are unique because both AddStyle overloads
		/// skip existing names.
		/// </summary>
		public AvPart.Style[] _Styles = null;

		/// <summary>
		/// List-table record whose rows name style tables, each with a tfUnlock level and a tfTable
		/// id; SetupNextListEntry advances it row by row.
		/// </summary>
		private UtTable.Record mStyleListRec;

		/// <summary>
		/// Listeners for STYLE_ADDED, sent with pName as the name argument.
		/// </summary>
		public EventHandlerList mEventDelegate = new EventHandlerList();
		
		/// <summary>
		/// FIFO of table ids. A single segment names a table already in AvPartAssets' master
		/// tables. Three segments "bundle/xml/table" need a bundle download first.
		/// </summary>
		protected List<string> mPendingStyleTables = new List<string>();

		public bool pHasPendingStyles
		{
			get { return mPendingStyleTables.Count > 0; }
		}

		/// <summary>
		/// Base containers report ""; Variation and SharedStyle return their own _Name so
		/// STYLE_ADDED listeners can tell containers apart.
		/// </summary>
		public virtual string pName
		{
			get { return ""; }
		}

		public virtual UtTable.Record pStyleListRec
		{
			get {return mStyleListRec;}
			set {mStyleListRec = value;}
		}

		public virtual void SetupStyles()
		{
			if( mStyleListRec != null && mStyleListRec.Exists() )
				SetupStylesFromListTable(mStyleListRec);
		}

		/// <summary>
		/// Moves the list cursor to the next row whose tfUnlock is at or above the current level,
		/// queues its table and steps the cursor past it, so the next call resumes there. It
		/// returns false when there is no list record or no row qualifies. The load starts at once
		/// only if the queue was empty; otherwise it waits for the running chain.
		/// </summary>
		public bool SetupNextListEntry()
		{
			if( mStyleListRec != null )
			{
				Debug.LogError("Invalid call!!!");
				string table = "";
				for(; mStyleListRec.Exists(); mStyleListRec++)
				{
		            int unlock = (int)mStyleListRec["tfUnlock"];
		            if (unlock >= AvPartAssets.GetUnlockLevel())
		            {
		            	table = ((string)mStyleListRec["tfTable"]);
						mStyleListRec++;
						break;
		            }
				}
				if (table != "")
		        {
		        	mPendingStyleTables.Add(table);
		            if (mPendingStyleTables.Count == 1)
		                LoadPendingStyles();
		            else
		                Debug.Log("TABLE ADDED NOT LOADED: " + table);
		            return true;
		        }
			}
			return false;
		}

		//-----------------------------------------------------------------------
		public void SetupStyles(UtTable inTable)
		{
			// Each record goes through AddStyle, so a record whose tfIcon names an existing style
			// is skipped.
			foreach( UtTable.Record rec in inTable)
			{
				AddStyle(rec);
			}
		}
		
		//---------------------------------------------------------------
		public void AddStyle(UtTable.Record inRecord)
		{
			// The tfIcon value is the style's lookup name; an existing name leaves the list
			// unchanged and sends no event.
			string name = (string)inRecord["tfIcon"];
			AvPart.Style style = FindStyle(name);
			if (style == null)
			{
				style = new AvPart.Style();
				style._Name = name;
				style.pStyleRecord = inRecord;

				int index = 1;
				if (_Styles != null)
					index = _Styles.Length + 1;
				System.Array.Resize(ref _Styles, index);
				_Styles[index-1] = style;
				
			  	if (mEventDelegate != null)
	    			mEventDelegate.SendEvent(EventType.STYLE_ADDED, pName, style);
			}
		}
		//-----------------------------------------------------------------------
		public void AddStyle(ItemsInStoreDataItemsAtStoreItem item)
		{
            // Store items without a Texture list are never turned into styles.
            if (item.Texture == null)
                return;

			string name = item.IconName;
			AvPart.Style style = FindStyle(name);
			if (style == null)
			{
				style = new AvPart.Style();
				style._Name = name;
				style.pStyleRecord = null;
				style.pStyleItem = item;
				// The unlock level comes from AvPartAssets by ItemId; record styles keep the
				// default of 1.
				style._UnlockLevel = AvPartAssets.GetItemUnlockLevel(item.ItemId);

				int index = 1;
				if (_Styles != null)
					index = _Styles.Length + 1;
				System.Array.Resize(ref _Styles, index);
				_Styles[index-1] = style;

			  	if (mEventDelegate != null)
	    			mEventDelegate.SendEvent(EventType.STYLE_ADDED, pName, style);
			}
		}

		//---------------------------------------------------------------
		public AvPart.Style FindStyle(string inName)
		{
			// Linear search returning the first non-null style with an equal name, or null.
			if (_Styles != null)
			{
				foreach (AvPart.Style style in _Styles)
				{
					if (style != null && style._Name == inName)
						return style;
				}
			}
			return null;
		}

		//-----------------------------------------------------------------------
		//-----------------------------------------------------------------------
		// Dynamically Load Style from Table
		//-----------------------------------------------------------------------
		public void SetupStylesFromListTable(UtTable.Record inTableRec)
		{
			Debug.LogError("Invalid call!!!");
			// Queues every row whose tfUnlock is at or above the current level, in row order, then
			// starts processing the queue.
			for(; inTableRec.Exists(); inTableRec++)
			{
	            int unlock = (int)inTableRec["tfUnlock"];
	            if (unlock >= AvPartAssets.GetUnlockLevel())
	            {
	                string table = ((string)inTableRec["tfTable"]);
	    			mPendingStyleTables.Add(table);
	            }
			}
            LoadPendingStyles();
		}		
		//--------------------------------------------------------------
		public void LoadPendingStyles()
		{
			// Works from the head of the queue. Single-segment names resolve synchronously from
			// the master tables and are removed. The first multi-segment id starts its bundle load
			// and stops the loop, staying at the head until StyleListTableEventHandler removes it.
			// Tables therefore load one bundle at a time, in queue order.
			while (mPendingStyleTables.Count > 0)
			{
				string[] tableName = mPendingStyleTables[0].Split('/');
				if (tableName.Length == 1)
				{
					// Table already assigned
					UtDebug.Assert(tableName[0].StartsWith("tn"), "INVALID TABLE NAME");
					UtDebug.Assert(AvPartAssets.GetInstance().mMasterTables != null, "MASTER TABLE IS NULL");
					// Removed before SetupStyles so that STYLE_ADDED listeners see an accurate
					// queue.
					mPendingStyleTables.RemoveAt(0);
					UtTable tbl;
					if (AvPartAssets.GetInstance().mMasterTables.TryGetValue(tableName[0], out tbl))
					{
						if (tbl != null)
						{
							Debug.Log("SETUP STYLES FROM TABLE: " + tableName[0]);
							Debug.Log(tbl.ToString());
							SetupStyles(tbl);
						}
						else
							Debug.LogError("ERROR: STYLE TABLE " + tableName[0] + " IS NULL!!");
					}
					else
						Debug.LogError("ERROR: STYLE TABLE " + tableName[0] + " NOT FOUND!!");
				}
				else
				{
					// Table still needs to be loaded
					string location = AvPart.DATA_LOCATION + tableName[0];
					
					RsResourceManager.Load(location,
												new RsResourceEventHandler(this, "StyleListTableEventHandler"));
					break;
				}
			}
		}
	
		//----------------------------------------------------------------------
		public void StyleListTableEventHandler(string inURL, RsResourceLoadEvent inEvent, float inProgress, System.Object inObject)
		{
			// Both COMPLETE and ERROR pop the head entry and continue the queue, so a failed
			// bundle does not stall the tables behind it.
			if (inEvent == RsResourceLoadEvent.COMPLETE ||
				inEvent == RsResourceLoadEvent.ERROR)
			{
				string tableId = mPendingStyleTables[0];
				mPendingStyleTables.RemoveAt(0);
				
				string[] tableName = tableId.Split('/');
				// The head is assumed to be the table this callback belongs to; on a mismatch it
				// is still dropped, only with an error logged.
				if (inURL.Contains(tableName[0]) == false)
				{
					Debug.LogError("ERROR: INCORRECT URL AT TOP OF PENDING ASSET LIST: " + tableId + " vs " + inURL);
				}
				else
				{
					switch (inEvent)
					{
					case RsResourceLoadEvent.COMPLETE:
						// For an id "bundle/xml/table", the TextAsset named by the second segment
						// is parsed into a table collection and the table named by the third
						// segment is applied.
						RsBundle bundle = (RsBundle)	inObject;
						Debug.Log("STYLE TABLE EVENT URL: " + inURL + ", IS " +  (bundle == null ? "INVALID" : "VALID"));
						Debug.Log("ATTEMPT TO LOAD TABLE: " + tableId + ", TABLE XML: " + tableName[1]);
						TextAsset asset = bundle != null ? (TextAsset)bundle.Load(tableName[1], typeof(TextAsset)) : null;
						// Stays empty when the bundle or TextAsset is missing, so the lookup below
						// then reports NOT FOUND.
						Dictionary<string, UtTable> tblCollection = new Dictionary<string, UtTable>();
						if (asset != null)
							UtDataIO.TableCollectionResAssign(asset.bytes, tblCollection);
						
						UtTable tbl;
						if (tblCollection.TryGetValue(tableName[2], out tbl))
						{
							if (tbl != null)
							{
								Debug.Log("SETUP STYLES FROM TABLE: " + tableName[2]);
								Debug.Log(tbl.ToString());
								SetupStyles(tbl);
							}
							else
								Debug.LogError("ERROR: STYLE TABLE " + tableName[2] + " IS NULL!!");
						}
						else
							Debug.LogError("ERROR: STYLE TABLE " + tableName[2] + " NOT FOUND!!");
						break;
						
					case RsResourceLoadEvent.ERROR:
						Debug.LogError("ERROR: UNABLE TO DOWNLOAD STYLE BUNDLE: " + inURL);
						break;
						
					}
				}
				// Continues with the next queued table, whatever the outcome for this one.
				LoadPendingStyles();
			}
		}	
    }
}

//////////////////////
public partial class AvPart // SHARED STYLE CONTAINER
{
	// SHARED STYLE CONTAINER
	[System.Serializable]
	public class SharedStyle : StyleContainer
	{
		public String _Name = "";

		/// <summary>
		/// Set when SetupStyles runs with no list record yet; assigning pStyleListRec later runs
		/// the postponed setup once.
		/// </summary>
		protected bool mPendingSetup = false;

		public override string pName
		{
			get { return _Name; }
		}
		
		public override UtTable.Record pStyleListRec
		{
			get {return base.pStyleListRec;}
			set 
			{
				base.pStyleListRec = value;
				// The flag is cleared even when no setup was pending, so assigning a list record
				// never triggers setup by itself.
				if (mPendingSetup)
					base.SetupStyles();
				mPendingSetup = false;
			}
		}

		public override void SetupStyles()
		{
			if( pStyleListRec != null )
				base.SetupStyles();
			else
				mPendingSetup = true;
		}
    }
}
	
//----------------
public partial class AvPart // VARIATION
{
	// VARIATION STATE
	[System.Serializable]
	public class Variation : StyleContainer
	{
		public String _Name = "";
		public String _Type = "";
		public Texture _Icon;
		public AvPart.Geometry[] _Geometry = null;
		/// <summary>
		/// Static, so these two switches apply to every Variation at once; they only affect
		/// GetDefaultStyleForIcon.
		/// </summary>
		public static bool mForceStyleIcon = false;
		public static bool _UseFirstUnlockedIcon = false;
		/// <summary>
		/// True while Load waits for styles to come from the list table; StyleUpdateEventHandler
		/// clears it on the first STYLE_ADDED.
		/// </summary>
		private bool mPendingDefaultStyle = false;
		public AvPart.State _State;
		protected List<string> mPendingAssets = new List<string>();
		
		/// <summary>
		/// Locked by default until a level is assigned; AddVariation sets it from tfUnlock or from
		/// the store item.
		/// </summary>
		public int _UnlockLevel = 9;
		
		private UtTable.Record mxVariationRecord;
		private ItemsInStoreDataItemsAtStoreItem mVariationItem;

        /// <summary>
        /// Record variations always use their first style. Store-item variations use the first
        /// unlocked style and fall back to the first style when all are locked. It returns null
        /// only when there are no styles.
        /// </summary>
        public Style GetDefaultStyle()
        {
            if (_Styles == null || _Styles.Length == 0)
                return null;

            if (pVariationRecord != null)
                return _Styles[0];

            // Find first unlocked style
            foreach (AvPart.Style style in _Styles)
            {
                if (style.pLocked == false)
                    return style;
            }
            return _Styles[0];          // Default to first style if none are unlocked
        }

        /// <summary>
        /// Returns null unless _UseFirstUnlockedIcon is set. Record variations take the first
        /// style. Item variations take the first unlocked style, or simply the first when
        /// mForceStyleIcon is set. If every style is locked and nothing forces it, the result is
        /// null.
        /// </summary>
        public Style GetDefaultStyleForIcon()
        {
            if (!_UseFirstUnlockedIcon)
                return null;

            if (_Styles == null || _Styles.Length == 0)
                return null;

            if (pVariationRecord != null)
                return _Styles[0];

            // Find first unlocked style
            foreach (AvPart.Style style in _Styles)
            {
                if (Variation.mForceStyleIcon || style.pLocked == false)
                    return style;
            }
            return null;
        }

		public override string pName
		{
			get { return _Name; }
		}
		
		public Texture pIcon
		{
			get
			{
				if (pState == AvPart.State.READY)
				{
					if (_Icon == null)
                        if (pVariationRecord != null)
                            _Icon = AssetLoader.Load<Texture>(pVariationRecord, "tfIcon");
                        else
                        {
                            // Item variations other than Head show the chosen style's icon. Head,
                            // or no chosen style, falls back to the Part's icon and then the
                            // item's own IconName.
                            var avatarStyle = GetDefaultStyleForIcon();
                            if (avatarStyle != null && _Type != "Head")
                                _Icon = RsResourceManager.LoadAssetFromBundle(avatarStyle.pStyleItem.IconName) as Texture;
                            else
                                _Icon = RsResourceManager.LoadAssetFromBundle(pVariationItem.Part != null && pVariationItem.Part.IconName != null ? pVariationItem.Part.IconName : pVariationItem.IconName) as Texture;
                        }
					return _Icon;
				}
				return null;
			}
		}
		
		public AvPart.Geometry[] pGeometry
		{
			get
			{
				// Returns null until READY. On READY it loads and caches each missing prefab,
				// skipping "NULL" or empty names. A missing bundle only logs and leaves that
				// prefab null, but a prefab missing from a loaded bundle makes the whole getter
				// return null.
				if (pState == AvPart.State.READY)
				{
					if (_Geometry != null)
					{
						foreach (AvPart.Geometry geo in _Geometry)
						{
							if (geo._Name.Equals("NULL", StringComparison.InvariantCultureIgnoreCase) ||
								geo._Name == "")
								continue;
							
							if (geo._Prefab == null)
							{
								string[] resPath = geo._Name.Split('/');    // should be [0] bundleName, [1] refId;
                                string refid = "";
                                RsBundle bundle = null;

                                // Record geometry names are "bundle/refId" under DATA_LOCATION;
                                // item names are "a/b/ref", with "a/b" as the bundle path and the
                                // third segment as the prefab name.
                                if (pVariationRecord != null)
                                {
								    bundle = (RsBundle)	RsResourceManager.Load(DATA_LOCATION + resPath[0], null);
                                    refid = resPath[1];
                                }
                                else
                                {
                                    bundle = (RsBundle) RsResourceManager.Load(resPath[0] + "/" + resPath[1], null);
                                    refid = resPath[2];
                                }
								if (bundle != null)
								{
									geo._Prefab = bundle.Load(refid, typeof(Transform)) as Transform;
									if (geo._Prefab != null)
										Debug.Log("LOADED GEO: " + refid);
									else
									{
										Debug.LogError("ERROR: GEO NOT LOADED: " + refid);
										return null;
									}
								}
								else
									Debug.LogError("ERROR: ASSET BUNDLE NOT LOADED: " + geo._Name);
							}
						}
					}
					return _Geometry;
				}
				return null;
			}
		}
		
		public UtTable.Record pVariationRecord
		{
			// Null clears the record; anything else is stored as a new Record constructed from it.
			get { return mxVariationRecord; }
			set
			{
				if (value == null)
					mxVariationRecord = null;
				else
					mxVariationRecord = new UtTable.Record(value);
			}
		}
		
		public ItemsInStoreDataItemsAtStoreItem pVariationItem
		{
			get { return mVariationItem; }
			set { mVariationItem = value; }
		}
		
		public AvPart.State pState
		{
			get { return _State; }
			set { _State = value; }
		}
		
		public bool pLocked
		{
			get { 
					return _UnlockLevel > AvPartAssets.GetUnlockLevel();
				}
		}
		
		//-----------------------------------------------------------------------
		public void Load()
		{
			// Queues the icon and every geometry bundle, with the same LOADING_PREP guard as
			// Style.Load, then arranges a default style. Loading that style runs on its own and
			// does not hold back this variation's READY state.
			if (pState == AvPart.State.NOT_LOADED)
			{
				pState = State.LOADING_PREP;
				
                if (pVariationRecord != null)
                {
                    string resId = (string)pVariationRecord["tfIcon"];

                    // Load icon
                    string[] resPath = resId.Split('/');    // should be [0] bundleName, [1] refId
                    mPendingAssets.Add(resId);

                    string location = AvPart.DATA_LOCATION + resPath[0];
                    RsResourceManager.Load(location, new RsResourceEventHandler(this, "ResourceEventHandler"));

                    int fldIndex = pVariationRecord.pTable.GetFieldIndex("tfGeo");
                    int fldSize = pVariationRecord.GetArraySize(fldIndex);
                    for (int ii = 0; ii < fldSize; ii++)
                    {
                        resId = pVariationRecord.GetArrayElementValue<string>(fldIndex, ii);

                        // "NULL" or empty geometry slots are neither loaded nor waited for.
                        if (resId.Equals("NULL", StringComparison.InvariantCultureIgnoreCase) || resId == "")
                            continue;

                        // SPLIT OUT BUNDLE NAME AND REF ID NAME
                        resPath = resId.Split('/');    // should be [0] bundleName, [1] refId
                        mPendingAssets.Add(resId);
                        location = AvPart.DATA_LOCATION + resPath[0];
                        RsResourceManager.Load(location, new RsResourceEventHandler(this, "ResourceEventHandler"));
                    }
                }
                else
                {
                    string resId = pVariationItem.IconName;
                    string[] iconp = resId.Split('/');

                    // Item ids "a/b/c" load bundle "a/b" and queue "b/c"; the Part icon, when
                    // present, is queued the same way.
                    mPendingAssets.Add(iconp[1] + "/" + iconp[2]);
                    RsResourceManager.Load(iconp[0] + "/" + iconp[1], new RsResourceEventHandler(this, "ResourceEventHandler"));
                    if (pVariationItem.Part != null && pVariationItem.Part.IconName != null)
                    {
                        resId = pVariationItem.Part.IconName;
                        iconp = resId.Split('/');

                        mPendingAssets.Add(iconp[1] + "/" + iconp[2]);
                        RsResourceManager.Load(iconp[0] + "/" + iconp[1], new RsResourceEventHandler(this, "ResourceEventHandler"));
                    }

                    if (_Geometry != null)
                    {
                        foreach (var avGeometry in _Geometry)
                        {
                            iconp = avGeometry._Name.Split('/');
                            // Geometry names must have three segments; "NULL" is skipped silently
                            // and any other malformed name is logged and skipped.
                            if (iconp.Length != 3)
                            {
                                if (avGeometry._Name.Equals("NULL", StringComparison.OrdinalIgnoreCase) == false)
                                    Debug.LogError("Invalid avatar Geo res name : " + avGeometry._Name);

                                continue;
                            }

                            // Load StyleDB Geo
                            mPendingAssets.Add(iconp[1] + "/" + iconp[2]);
                            RsResourceManager.Load(iconp[0] + "/" + iconp[1], new RsResourceEventHandler(this, "ResourceEventHandler"));
                        }
                    }

                }

                // GET DEFAULT STYLE
                if (_Styles == null || _Styles.Length < 1)
                {

                    if (pStyleListRec != null && pStyleListRec.Exists())
                    {
                        mPendingDefaultStyle = true;   // SETUP DEFAULT STYLE LATER
                        mEventDelegate.AddEvent(new EventHandler(this.StyleUpdateEventHandler));
                    }
                }
                else
                {
                    // Existing styles: GetDefaultStyle is non-null here because _Styles has at
                    // least one entry.
                    Style style = GetDefaultStyle();
                    style.Load();
                }

                // State becomes LOADING before the count check, so callbacks from here on are free
                // to finish the load.
                pState = State.LOADING;

				if (mPendingAssets.Count == 0)
				{
					// SETUP DEFAULT STYLE
					if (mPendingDefaultStyle)
						SetupNextListEntry();
					else
                        pState = State.READY;
				}
			}
		}

		//-----------------------------------------------------------------------
		// CALLBACKS
		//-----------------------------------------------------------------------
		public void ResourceEventHandler(string inURL, RsResourceLoadEvent inEvent, float inProgress, System.Object inObject)
		{
			// Same matching as Style.ResourceEventHandler: any entry whose first segment appears
			// in a completed URL is cleared, and other events are ignored.
			if (inEvent == RsResourceLoadEvent.COMPLETE)
			{
				for (int ii = 0; ii < mPendingAssets.Count;)
				{
					string[] ids = mPendingAssets[ii].Split('/');    // should be [0] bundleName, [1] refId
					if (inURL.Contains(ids[0]) == true)
					{
						mPendingAssets.RemoveAt(ii);
					}
					else
						ii++;
				}
				if (mPendingAssets.Count == 0)
				{
					if ( pState != State.LOADING_PREP )
					{
						// With a default style still pending, the variation stays LOADING and asks
						// for the next list table; StyleUpdateEventHandler sets READY once a style
						// arrives.
						if (mPendingDefaultStyle)
							SetupNextListEntry();
						else
		                    pState = State.READY;
					}
				}
			}
		}

		//-----------------------------------------------------------------------
		public void StyleUpdateEventHandler(EventType inType, string inName, object inData)
		{
			// Acts only on the first STYLE_ADDED after Load deferred the default style; the flag
			// is cleared at once, so later styles added to this container are not loaded here.
			if (mPendingDefaultStyle)
			{
				if (inType == EventType.STYLE_ADDED)
				{
					mPendingDefaultStyle = false;
					((AvPart.Style)inData).Load();
					// READY is set here only if the variation's own assets have finished;
					// otherwise ResourceEventHandler sets it later, seeing the flag already
					// cleared.
					if (mPendingAssets.Count == 0 && pState != State.LOADING_PREP)
						pState = State.READY;
				}
			}
		}
	}
}

// ----------------------------------------------------------------------"
public partial class AvPart // GEOMETRY
{
	[System.Serializable]
	public partial class Geometry
	{
        /// <summary>
        /// Slot order for Feet geometry: AddVariation names slot 0 FootL and slot 1 FootR.
        /// </summary>
        public const int FOOT_LEFT_INDEX = 0;
        public const int FOOT_RIGHT_INDEX = 1;

		/// <summary>
		/// Resource id of the prefab; its format depends on whether the owning variation came from
		/// a record or a store item, see Variation.pGeometry.
		/// </summary>
		public String _Name = "";
		public String _InstanceName = "";
		public String _ParentBone = "";
		/// <summary>
		/// Filled lazily by Variation.pGeometry; pMesh, pMaterials and Instantiate all return null
		/// while it is unset.
		/// </summary>
		public Transform _Prefab = null;

		protected Mesh mMesh;
		protected Material[] mMaterials;
		
		public Mesh pMesh
		{
			get
			{
				if (_Prefab != null)
				{
					// Re-reads the prefab's renderer on every call; if that renderer is not a
					// SkinnedMeshRenderer or has no mesh, the last mesh found is returned.
					var renderer = FindRenderer(_Prefab) as SkinnedMeshRenderer;
					if (renderer != null && renderer.sharedMesh != null)
						mMesh = renderer.sharedMesh;
					return mMesh;
				}
				return null;
			}
		}
		
		//-----------------------------------------------------------------------
		public Material[] pMaterials
		{
			get
			{
				if (_Prefab != null)
				{
					// Built once per Geometry: each material is a new Material copied from the
					// prefab renderer's, so changes to them leave the prefab's materials alone.
					if (mMaterials == null)
					{
						var renderer = FindRenderer(_Prefab) as SkinnedMeshRenderer;
						if (renderer != null && renderer.materials != null)
						{
							mMaterials = new Material[renderer.materials.Length];
							for(int ii = 0; ii < mMaterials.Length; ii++)
							{
								mMaterials[ii] = new Material(renderer.materials[ii]);
							}
						}
					}
					return mMaterials;
				}
				return null;
			}
		}
		
		//-----------------------------------------------------------------------
		public Transform Instantiate()
		{
			// Head instances get the AvAvatarBlink component and every other instance
			// AvAvatarAnim; both are added by type name.
			if (_Prefab)
			{
				Transform instance = UnityEngine.Object.Instantiate(_Prefab) as Transform;
				if (instance != null)
				{
						if (_InstanceName == "Head")
							instance.gameObject.AddComponent("AvAvatarBlink");
						else
							instance.gameObject.AddComponent("AvAvatarAnim");
				}
				else
				{
					Debug.LogError("INSTANTIATE PREFAB FAILED!!");
				}
				return instance;
			}
			return null;
		}
    }
}
