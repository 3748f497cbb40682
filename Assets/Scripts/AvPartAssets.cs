/*
 * Builds and serves one shared catalogue of avatar parts and shared styles. Awake fills default
 * entries from AvPart's name lists and allocates one item list per part type. Start then takes one
 * of two paths. On the store path it requests stores one at a time; OnStoreLoaded gathers each
 * category's items and, after the last store, turns them into variations and styles. On the master
 * table path it requests the XML table; the handler attaches records and sets a flag that Update
 * turns into a setup coroutine. Static lookups reach the instance through GetInstance, which
 * creates one when none exists, and three small classes load audio, textures and prefabs from a
 * bundle by resource name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvPartAssets : MonoBehaviour
{
	/// <summary>
	/// Index i here is also the index into mDBItemList and the pidx used by AddStoreItems and
	/// AddDefaultItems. Each name must resolve to a category ID and to either a part or a shared
	/// style.
	/// </summary>
	public string[] _AvPartTypeList = new string[]
	{
		"Eyes",
		"Mouth",
		"Skin",
		"Feet",
		"Hair",
		"Hat",
		"Head",
		"Legs",
		"Top"
	};

	public bool _LoadMasterTable = false;
	public AvPart[] _PartInfo;
	public AvPart.SharedStyle[] _SharedStyles;
	/// <summary>
	/// Maps table name to table. It stays null until MasterTableLoadEventHandler runs, and
	/// GetPartRecord checks for that.
	/// </summary>
	internal Dictionary<string, UtTable> mMasterTables;
	private static AvPartAssets mInstance = null;
	/// <summary>
	/// Starts true, so XMLReadComplete reports done unless ForceCompleteInitialization clears it.
	/// Only the end of WiiStartupDoSetup sets it back.
	/// </summary>
	private static bool mXMLReadFinished = true;
	private static bool mForceLoad = false;
	/// <summary>
	/// Set by the master table handler and cleared by Update, so each table load starts setup once.
	/// </summary>
	private bool mReadPartTables = false;

	public static bool pExists
	{
		get
		{
			// Matches by object name, so an instance created by GetInstance under "AvatarAssets"
			// does not count.
			return(GameObject.Find("PfPartAssets") != null);
		}
	}

	public void Awake()
	{
		mInstance = this;

		// Set up parts with appropriate names.

		bool useDefaults = false;

		// Null and zero-length arrays both count as unset; a filled inspector array is kept as it
		// is.
		if(_PartInfo == null)
		{
			useDefaults = true;
		}
		else if(_PartInfo.Length == 0)
		{
			useDefaults = true;
		}

		if(useDefaults && (AvPart.mTypeNames != null))
		{
			_PartInfo = new AvPart[AvPart.mTypeNames.Length];

			for(int i = 0; i < AvPart.mTypeNames.Length; i++)
			{
				_PartInfo[i] = new AvPart();
				_PartInfo[i]._Name = AvPart.mTypeNames[i];
			}
		}

		useDefaults = false;

		if(_SharedStyles == null)
		{
			useDefaults = true;
		}
		else if(_SharedStyles.Length == 0)
		{
			useDefaults = true;
		}

		if(useDefaults && (AvPart.mSharedStyleNames != null))
		{
			_SharedStyles = new AvPart.SharedStyle[AvPart.mSharedStyleNames.Length];

			for(int i = 0; i < AvPart.mSharedStyleNames.Length; i++)
			{
				_SharedStyles[i] = new AvPart.SharedStyle();
				_SharedStyles[i]._Name = AvPart.mSharedStyleNames[i];
			}
		}

		// Start loading master table?

		if(_LoadMasterTable == true)
		{
			RsResourceManager.Load("RS_SHARED/TbAvatarParts.xml",
				new RsResourceEventHandler(this.MasterTableLoadEventHandler),
				RsResourceType.NONE);
		}
		// Allocated here because Start indexes it. The lists inside are created only on Start's
		// store path.
		mDBItemList = new List<ItemsInStoreDataItemsAtStoreItem>[_AvPartTypeList.Length];
    }

	public void Update()
	{
		// mXMLReadFinished is false only after ForceCompleteInitialization, and mReadPartTables is
		// set only after the master table is parsed, so both must hold.
		if(!mXMLReadFinished && mReadPartTables)
		{
			Debug.Log("-------------------------------- READING PART TABLES!!");
			mReadPartTables = false;
			StartCoroutine(WiiStartupDoSetup());
		}
	}

	public System.Collections.IEnumerator WiiStartupDoSetup()
	{
		// Shared styles are set up only after all parts finish. Only then does XMLReadComplete
		// report done.
		yield return StartCoroutine(WiiStartupSetupParts());
		yield return StartCoroutine(WiiStartupSetupSharedStyles());
		mXMLReadFinished = true;
	}

	public System.Collections.IEnumerator WiiStartupSetupParts()
	{
		foreach(AvPart ap in _PartInfo)
		{
			foreach(AvPart.Variation apv in ap._Variations)
			{
				apv.SetupStyles();

				// Without force load only SetupStyles runs, and nothing is loaded here.
				if(mForceLoad == true)
				{
					Debug.Log("#*#*#*#*#*#*# LOADING VARIATION: " + apv.pName);
					apv.Load();

					// Yields once per frame until the variation is READY and its pending styles
					// clear, so variations load strictly one after another.
					while((apv.pState != AvPart.State.READY) ||
						apv.pHasPendingStyles)
					{
						Debug.Log("!_!_!_!_!_!_! VARIATION LOAD PENDING, STATE: " +
							apv.pState);
						yield return true;
					}

					// Load relevant styles for variations.

					if(apv._Styles != null)
					{
						foreach(AvPart.Style aps in apv._Styles)
						{
								Debug.Log("#+#+#+#+#+#+# LOADING STYLE: " + aps._Name);
								aps.Load();

								while(aps.pState != AvPart.State.READY)
								{
									Debug.Log("!_!_!_!_!_!_! STYLE LOAD PENDING, STATE: " +
										aps.pState);
									yield return true;
								}
						}
					}
				}
			}
		}
	}

	public System.Collections.IEnumerator WiiStartupSetupSharedStyles()
	{
		foreach(AvPart.SharedStyle ss in _SharedStyles)
		{
			ss.SetupStyles();

			if(mForceLoad == true)
			{
				Debug.Log("#*#*#*#*#*#*# LOADING SHARED STYLE: " + ss.pName);

				// Shared styles have no Load call of their own; this waits for the styles that
				// SetupStyles left pending.
				while(ss.pHasPendingStyles)
				{
					Debug.Log("!_!_!_!_!_!_! SHARED STYLE LOAD PENDING: " + ss.pName);
					yield return true;
				}

				// Load relevant styles for variations.

				if(ss._Styles != null)
				{
					foreach(AvPart.Style aps in ss._Styles)
					{
							Debug.Log("#+#+#+#+#+#+# LOADING STYLE: " + aps._Name);
							aps.Load();

							while(aps.pState != AvPart.State.READY)
							{
								Debug.Log("!_!_!_!_!_!_! STYLE LOAD PENDING, STATE: " +
									aps.pState);
								yield return true;
							}
					}
				}
			}
		}
	}

	private void AddStoreItems(StoreData sdata, int pidx)
	{                   
		// A category ID of 0 means not found, and the type is skipped for this store. Items are
		// appended, so each list builds up across all stores until AddDefaultItems clears it.
		string t = _AvPartTypeList[pidx];
		int catid = AvatarData.GetCategoryID(t);
		if (catid == 0)
		{
			Debug.LogError("Cannot find category ID for " + t);
			return;
		}
		StoreCategoryData cdata = sdata.FindCategoryData(catid);
		if (cdata == null || cdata.mItems == null)
			return;
		foreach(ItemsInStoreDataItemsAtStoreItem item in cdata.mItems)
		{
			mDBItemList[pidx].Add(item);
		}
	}

	/// <summary>
	/// A type that names a part gets one variation per collected item, each with a style from that
	/// same item. Otherwise the items become styles of the matching shared style, and a type that
	/// is neither drops them. mIsLoading is cleared after every type that is processed.
	/// </summary>
	public void AddDefaultItems(int pidx)	//Process the part library after all xml data loaded.
	{
		string t = _AvPartTypeList[pidx];
		int catid = AvatarData.GetCategoryID(t);
		if (catid == 0)
		{
			Debug.LogError("Cannot find category ID for " + t);
			return;
		}
		AvPart part = GetPartData(t);
		if (part != null)
		{
			part._MashSwapEnabled = AvatarData.IsMeshSwap(t);
			foreach(ItemsInStoreDataItemsAtStoreItem item in mDBItemList[pidx])
			{
				// After the loop this holds the last item in the list.
				part.pPartItem = item;
				AvPart.Variation v = part.AddVariation(item);
				v._Type = t;
				v.AddStyle(item);
			}
		}
		else
		{
			AvPart.SharedStyle ss = GetSharedStyle(t);
			if (ss != null)
			{
				foreach(ItemsInStoreDataItemsAtStoreItem item in mDBItemList[pidx])
				{
					ss.AddStyle(item);
				}
			}
		}
        mDBItemList[pidx].Clear();
		mIsLoading = false;
	}
	public static int[] mStoreIDs;
	private int mCurStoreIdx = 0;
	public static TextAsset _AvatarPartsTable;
	public List<ItemsInStoreDataItemsAtStoreItem>[] mDBItemList;
	public static bool mUseDB = true;
	public static bool mIsLoading = false;
	public void OnStoreLoaded(StoreData sd)
	{
		Debug.Log("Avatar Store loaded "+sd.mID);
		// Replies from any store other than the one awaited are ignored. Example with three store
		// IDs: replies for indices 0 and 1 only collect items and request the next store. On index
		// 2 each type's items are also converted, and no further request is made.
		if (sd.mID == mStoreIDs[mCurStoreIdx])
		{
			for(int i=0; i<_AvPartTypeList.Length; i++)
			{
				AddStoreItems(sd, i);
				if (mCurStoreIdx == (mStoreIDs.Length - 1))
				{
					AddDefaultItems(i);
				}
			}
			if (mCurStoreIdx == (mStoreIDs.Length - 1))
				return;
			mCurStoreIdx++;
			ItemsInStoreData.Load(mStoreIDs[mCurStoreIdx], _AvatarPartsTable.bytes, gameObject);
		}
	}

	public void Start()
	{
		// mUseDB defaults to true, so the master table path below runs only when it is switched
		// off. The static mStoreIDs and _AvatarPartsTable must be set before Start; the first
		// request also passes the table bytes.
		if (mUseDB)
		{
			for(int i=0; i<mDBItemList.Length; i++)
			{
				mDBItemList[i] = new List<ItemsInStoreDataItemsAtStoreItem>();
			}
			mCurStoreIdx = 0;
			mIsLoading = true;
			ItemsInStoreData.Load(mStoreIDs[0], _AvatarPartsTable.bytes, gameObject);
			return;
		}
		if (_LoadMasterTable)
		{
			RsResourceManager.Load("RS_SHARED/TbAvatarParts.xml",
				new RsResourceEventHandler(this.MasterTableLoadEventHandler));
		}

	}

	public void MasterTableLoadEventHandler(string inURL,
		RsResourceLoadEvent inEvent,
		float inProgress,
		System.Object inObject)
	{
		// Only COMPLETE and ERROR are acted on; progress events pass through both checks.
		if(inEvent == RsResourceLoadEvent.COMPLETE)
		{
			// Create the table collection dictionary.

			mMasterTables = new Dictionary<string, UtTable>();

			// Load in all table data and names.

			UtDataIO.TableCollectionResAssign((byte[])inObject, mMasterTables);

			// Each master record names a part or shared style in tfPart. Its tfTable field names
			// the table holding its variations or its style list.
			UtTable avMaster = mMasterTables["tnAvatarMaster"];

			if(avMaster != null)
			{
				foreach(UtTable.Record avR in avMaster)
				{
					// Is it a part?

					string part = (string)avR["tfPart"];
					AvPart ap = GetPartData(part);

					if(ap != null)
					{
						ap.pPartRecord = avR;

						// Any nonzero tfMeshSwap value enables mesh swap.
						ap._MashSwapEnabled = ((int)avR["tfMeshSwap"] == 0) ? false : true;

						string s = (string)avR["tfTable"];

						if(s != null)
						{
							UtTable t = mMasterTables[s];

							if(t != null)
							{
								foreach(UtTable.Record r in t)
								{
									// Make record into part variation.

									AvPart.Variation apv = ap.AddVariation(r);

									// Now lookup the style list.

									if(apv != null)
									{
										// tfStyles names another table, whose first record becomes
										// this variation's style list. TryGetValue means a missing
										// name only logs an error.
										string style = (string)r["tfStyles"];

										if(style != null)
										{
											UtTable ss;

											if((mMasterTables.TryGetValue(style, out ss)) == true)
											{
												if(ss != null)
												{
													apv.pStyleListRec = new UtTable.Record(ss, 0);
													Debug.Log("ADDED STYLE LIST: " + style +
														", RESULT: " + ((apv.pStyleListRec == null) ? "NULL" : "OK"));
												}
												else
												{
													Debug.LogError("ERROR: STYLE LIST TABLE " + style + " IS NULL!!");
												}
											}
											else
											{
												Debug.LogError("ERROR: STYLE LIST TABLE " + style + " NOT FOUND!!");
											}
										}
									}
								}
							}
						}
					}
					else	// Is it a shared style?
					{
						AvPart.SharedStyle ss = GetSharedStyle(part);
						if( ss != null )
						{
							// For a shared style, the first record of its tfTable table is used
							// directly as its style list.
							string s = (string)avR["tfTable"];						if(s != null)							{								UtTable t = mMasterTables[s];								if(t != null)								{									ss.pStyleListRec = new UtTable.Record(t, 0);								}								Debug.Log("ADD SHARED STYLE LIST: " + s +									", RESULT: " + ((ss.pStyleListRec == null) ? "NULL" : "OK"));							}						}
					}
				}
			}

			Debug.Log("-------------------------------- FINISHED MASTER TABLE LOAD!!");
			// Update starts setup from this flag only while mXMLReadFinished is false.
			mReadPartTables = true;
		}

		if(inEvent == RsResourceLoadEvent.ERROR)
		{
			Debug.LogError("MasterTableLoadEventHandler ERROR!!");
		}
	}

	public static bool IsItemLocked(int itemID)
	{
		// An item is locked only when its required level is above the current level; equal levels
		// count as unlocked.
		return(GetItemUnlockLevel(itemID) > GetUnlockLevel());
	}

	public static int GetItemUnlockLevel(int itemID)
	{
		return(0);
	}

    static internal int GetUnlockLevel() {
		return(0);
	}

	internal static AvPartAssets GetInstance()
	{
		// An existing PfPartAssets object supplies the component. Otherwise AddComponent runs
		// Awake at once, and Awake assigns mInstance.
		if(mInstance == null)
		{
			GameObject p = GameObject.Find("PfPartAssets");

			if(p == null)
			{
				p = new GameObject("AvatarAssets");
				p.AddComponent("AvPartAssets");
			}
			else
			{
				mInstance = (AvPartAssets)p.GetComponent(typeof(AvPartAssets));
			}
		}
		return(mInstance);
	}

	// Create on demand if needed.

	public static void ForceCompleteInitialization(bool inForceLoad)
	{
		// Does nothing when an instance exists. Awake does not touch these two flags, so Update
		// sees them from its first frame, and DontDestroyOnLoad keeps the object across scene
		// loads.
		if(mInstance == null)
		{
			GameObject p = new GameObject("AvatarAssets");
			p.AddComponent("AvPartAssets");
			mXMLReadFinished = false;
			mForceLoad = inForceLoad;

			DontDestroyOnLoad(p);
		}
	}

	public static void Release()
	{
		// Clearing the static makes the next GetInstance build a fresh catalogue.
		if(mInstance != null)
		{
			GameObject gm = mInstance.gameObject;
			Destroy(gm);
			mInstance = null;
		}
	}

	public static UtTable.Record GetPartRecord(string inPartName)
	{
		if(GetInstance().mMasterTables != null)
		{
			UtTable masterTable = GetInstance().mMasterTables["tnAvatarMaster"];

			if(masterTable != null)
			{
				// Searches the tfPart column for the name; -1 means no match.
				int foundrec = masterTable.FindRecord<string>(
					(int)UtTable.SpecialRecord.NONE,
					masterTable.GetFieldIndex("tfPart"),
					inPartName);

				if(foundrec != -1)
				{
					return(masterTable.GetRecord(foundrec));
				}
			}
		}

		return(null);
	}

	public static UtTable GetPartTable(string inPartName)
	{
		UtTable.Record r = GetPartRecord(inPartName);

		if(r != null)
		{
			string tf = (string)r["tfTable"];

			if(tf != null)
			{
				return(GetInstance().mMasterTables[tf]);
			}
		}

		return(null);
	}

	public static AvPart GetPartData(string inPartName)
	{
		AvPartAssets api = GetInstance();

		if(api._PartInfo != null)
		{
			foreach(AvPart ap in api._PartInfo)
			{
				if(ap._Name == inPartName)
				{
					return(ap);
				}
			}
		}
		return null;
	}

	public static AvPart GetPartData(int inPartIndex)
	{
		AvPartAssets api = GetInstance();

		// Only the upper bound is checked, so callers must pass a non-negative index.
		if((api._PartInfo != null) &&
			(inPartIndex < api._PartInfo.Length))
		{
			return(api._PartInfo[inPartIndex]);
		}

		return(null);
	}

	public static AvPart.SharedStyle GetSharedStyle(string inStyleName)
	{
		AvPartAssets api = GetInstance();

		if(api._SharedStyles != null)
		{
			foreach(AvPart.SharedStyle ss in api._SharedStyles)
			{
				if(ss._Name == inStyleName)
				{
					return(ss);
				}
			}
		}
		return(null);
	}

	public static AvPart.SharedStyle GetSharedStyle(int inStyleIndex)
	{
		AvPartAssets api = GetInstance();

		// Same bound rule as GetPartData: a negative index is not rejected here.
		if((api._SharedStyles != null) &&
			(inStyleIndex < api._SharedStyles.Length))
		{
			return(api._SharedStyles[inStyleIndex]);
		}

		return(null);
	}

	public static bool XMLReadComplete()
	{
		// True only when setup has finished and the loader reports nothing pending.
		return(mXMLReadFinished && (RsWiiLoader.LoadPending() == false));
	}
}

public class ItemAudioResData : ItemResNameData
{
	public AudioClip _Clip;

	public override Object LoadRes(RsBundle bd)
	{
		// Keeps the loaded clip on the object and also returns it to the caller.
		_Clip = CoBundleLoader.LoadAudioClip(bd, _ResName);
		return(_Clip);
	}
}

public class ItemTextureResData : ItemResNameData
{
	public Texture _Texture;

	public override Object LoadRes(RsBundle bd)
	{
		_Texture = CoBundleLoader.LoadTexture(bd, _ResName);

		if(_Texture != null)
		{
			// Naming it bundle/resource shows which bundle and resource the texture came from.
			_Texture.name = _ResBundleName + "/" + _ResName;
		}

		return(_Texture);
	}
}

public class ItemPrefabResData : ItemResNameData
{
	public Transform _Prefab;

	public override Object LoadRes(RsBundle bd)
	{
		// Reads .transform straight from the loaded object, so the stored and returned value is
		// its transform, not the GameObject.
		_Prefab = CoBundleLoader.LoadGameObject(bd, _ResName).transform;
		return(_Prefab);
	}
}
