/*
 * Builds the avatar-creator menu tabs. Part menus list each geometry variation of one body part as
 * a button. Style menus (eyes, mouth, skin and a per-part style tab) apply textures to the avatar.
 * Picking a part item runs ProcessSelected, then the lock check, then OnSelectItem, then
 * OnSetGeometry, which puts geometry and the variation's default style on
 * AvAvatarCreator.mInstance and writes their names into AvAvatarCreator.mAvatarData. The style tab
 * gets a variation from whichever part menu InitializeStyles last received, and writes the chosen
 * style name back into that menu. Values come from a database record when one exists (fields
 * "tfGeo", "tfTexture", "tfOffset", "tfPreset"); otherwise they come from geometry names or the
 * style's own save methods.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Button user data for a part variation. It exposes the variation's lock state, name, icon, item
/// id and load state through UiIAVItem, so menus can treat variation and style buttons alike.
/// </summary>
public class UiAVVariationItem : UiItemUserData, UiIAVItem
{
	public AvPart.Variation mVariation;

	/// <summary>
	/// Set only in the constructor (when the variation is not READY) or through pAssetsPending;
	/// later state changes of the variation do not update it.
	/// </summary>
	private bool mAssetsPending = false;
	public UiAVVariationItem(AvPart.Variation inVariation)
	{
		mVariation = inVariation;

		// inVariation must be non-null, since its state is read here.
		if (inVariation.pState != AvPart.State.READY)
		{
			mAssetsPending = true;
		}
	}
	public bool pAssetsPending
	{
		get { return mAssetsPending; }
		set { mAssetsPending = value; }
	}
	public bool pIsLocked
	{
		get { return mVariation.pLocked; }
	}
    public string pName
    {
        get { return mVariation._Name; }
    }
	public Texture pIcon
	{
		get { return mVariation.pIcon; }
	}
	public int pItemId
	{
		get { return mVariation.pVariationItem.ItemId; }
	}
	public AvPart.State pState
	{
		get { return mVariation.pState; }
	}
	public void Load()
	{
		mVariation.Load();
	}
}

/// <summary>
/// Base tab for menus whose buttons are variations of one part type, chosen by a subclass through
/// GetPartType. Buttons are built lazily on the first OnSelect and extended later through part
/// events.
/// </summary>
public class UiAVPartMenu : UiAVMenu
{
	public GUISkin _StyleButtonSkin;

	/// <summary>
	/// Set when a variation button is picked. UiAVMenuStyle reads it through GetCurrentVariation,
	/// and the Clear methods of some subclasses reset it to null.
	/// </summary>
	protected AvPart.Variation mCurrentVariation = null;
	protected bool mInitialized = false;
	/// <summary>
	/// Name of the style now in use for this part. OnSetGeometry sets it to the default style's
	/// name (or "" if there is none), and UiAVMenuStyle overwrites it when a style is picked.
	/// </summary>
	protected string mCurrentStyle = "";
	protected AvPart mPartData = null;

	public AvPart.Variation GetCurrentVariation() { return mCurrentVariation;
	}
	public AvPart GetPartData() { return mPartData;	}
	/// <summary>
	/// Subclasses return the part key used for the AvPartAssets lookup and for the avatar data
	/// slots; the base returns "".
	/// </summary>
	public virtual string GetPartType() { return ""; }
	public string GetCurrentStyle()	{ return mCurrentStyle; }

    public void SetCurrentStyle(string inStyleName) { mCurrentStyle = inStyleName; }

	public void AddVariationMenuItem( AvPart.Variation inVariation )
	{
		// Locked variations are left out of the menu unless AvPartAssets.mUseDB is set. With it
		// set they are listed, and ProcessSelected turns them away through IsLocked.
		if(!AvPartAssets.mUseDB && inVariation.pLocked)
			return;

		UiItem xItem = null;

		// When a loading-item name is configured, the button is a visible copy of that
		// cursor-manager item placed at the item rect. Otherwise it is a plain button with no
		// texture yet.
		if (_LoadingItemName != "")
		{
			xItem = UiCursorManager.pCursorManager.DuplicateItem(_LoadingItemName);
			xItem.SetVisibility( true );
			xItem.SetPosition( _ItemRect.x, _ItemRect.y );
			xItem.SetPriority( _Priority );
		}
		else
		{
			xItem = new UiButton( (Texture)null, _ItemRect.x, _ItemRect.y, _Priority );
		}

		// The icon size is applied to both kinds of button.
		xItem.SetScaleInPixels( _IconSize.x, _IconSize.y);

        // The tooltip shows the numeric item id, and only when the static ID skin exists.
        if(UiAVCreator._IDSkinStatic != null)
        {
            xItem.SetToolTip(inVariation.pVariationItem.ItemId.ToString(), UiAVCreator._IDSkinStatic, 30, -50,  (AudioClip)null);
        }

		AddItem( xItem );

		UiAVVariationItem xUiItem = new UiAVVariationItem( inVariation );

		xItem.SetUserData((UiItemUserData)xUiItem);

		// this is so the locked tab looks in the center when the assets are loading
		xItem.SetCenterReg(true);

		// A variation whose assets are still pending stays non-interactive with its loading look,
		// and the menu-level pending flag is raised. A ready one gets its icon, and its child
		// items from the duplicated template are cleared before it becomes clickable.
		if (xUiItem.pAssetsPending == true)
		{
			mAssetsPending = true;
			xItem.SetInteractive( false );
		}
		else
		{
			xItem.SetTexture( inVariation.pIcon );
			xItem.ClearChildItems();
			xItem.SetInteractive( true );
		}
	}

	/// <summary>
	/// mInitialized gates the one-time setup, so buttons are built on the first call only. Later
	/// variations arrive through OnPartEvent. OnSyncDependentMenuTabs runs on every call, including
	/// the first.
	/// </summary>
	public void OnSelect()
	{
		if (!mInitialized)
		{
			// The flag is set before the lookup. If no part data is found, the error is logged
			// once and the menu stays empty on later selections.
			mAssetsPending = true;
			mInitialized = true;

		    // Get the part data from the asset loader

			mPartData = AvPartAssets.GetPartData(GetPartType());

			if (mPartData != null)
			{
				ClearItems();

				// Register a delegate function to be called when the part has any state changes
				mPartData.mEventDelegate.Add(OnPartEvent);

                // Each variation gets a button through AddVariationMenuItem, so the same lock
                // filter applies here as for variations added later by events.
                if (mPartData.VariationCount() > 0)
				{
					foreach ( AvPart.Variation xVariation in mPartData._Variations )
					{
						AddVariationMenuItem( xVariation );
					}
				}
			}
			else
			{
			    Debug.Log("ERROR: NO PART DATA FOR MENU!");
			}
		}

        OnSyncDependentMenuTabs();
	}

	/// <summary>
	/// Receives the part's change events registered in OnSelect. For VARIATION_ADDED, inData must
	/// be an AvPart.Variation, because the cast throws otherwise. Added styles are only logged.
	/// </summary>
	public void OnPartEvent( AvPart.EventType inType, string inName, object inData )
	{
		switch (inType)
		{
			case AvPart.EventType.VARIATION_ADDED:
				AddVariationMenuItem((AvPart.Variation)inData);
				break;

			case AvPart.EventType.STYLE_ADDED:
				Debug.Log("MENU PART STYLE UPDATE EVENT: " + inName);
				break;
		}
	}



	// All the tabs are saved in memory after the first time a tab tab is opened
	// if the user opens the style tab after each tab has been opened once, 
	// the style tab will not be synced to what the user has done in other tabs

	// in the on select section we check to see if we need to sync the style tab.
	// we will only need to sync the style tab if it has been int initialized.  
	// the style tab will initialize if it has been open prior.
    public virtual void OnSyncDependentMenuTabs()
    {
    }

	/// <summary>
	/// The item's user data must be a UiAVVariationItem, because the cast throws otherwise. The
	/// picked variation becomes the current one before its geometry is applied, so dependent tabs
	/// synced afterwards see it.
	/// </summary>
	public virtual void OnSelectItem( UiItem inItem )
	{
		UiAVVariationItem xItem = (UiAVVariationItem)inItem.GetUserData();
		AvPart.Variation xVariation = xItem.mVariation;
		mCurrentVariation = xVariation;

		OnSetGeometry( xVariation );

        OnSyncDependentMenuTabs();
	}

	/// <summary>
	/// Each geometry piece of the variation is handled in order. Its existing instance is looked up
	/// and a mesh swap is tried; if that fails, the full geometry is applied. The default style is
	/// then put on the instance, and the geometry and style names are recorded in mAvatarData.
	/// Nothing happens beyond an error log when no avatar instance exists.
	/// </summary>
	public virtual void OnSetGeometry(AvPart.Variation variation)
	{
		if (AvAvatarCreator.mInstance != null)
		{
			// attempt to get the default style for a geometry change
			AvPart.Style xDefaultStyle = variation.GetDefaultStyle();
			// A missing default style is logged but does not stop the geometry change. The current
			// style becomes "" and every style step below is skipped.
			if (xDefaultStyle == null)
			{
			    Debug.LogError("No default style found");
			}
			// remember the default style incase the user changes geometry
			// but doesnt set a style
            SetCurrentStyle(xDefaultStyle == null ? "" : xDefaultStyle._Name);

			AvPart.Geometry[] xGeometryList = variation.pGeometry;
			if (xGeometryList != null)
			{
				string xPartType = GetPartType();

				// loop through the geometry pieces and apply them to the avatar
				for (int i = 0; i < xGeometryList.Length; i++)
				{
					AvPart.Geometry xCurrentGeometry = xGeometryList[i];

					// go get the geometry data (a mesh-swapped part takes its new mesh through the menu)
					Transform xInstance = AvatarData.GetPartInstance(AvAvatarCreator.mInstance, xCurrentGeometry._ParentBone, xCurrentGeometry._InstanceName);
					// Mesh swapping is tried only when an instance already exists. A missing
					// instance, or OnMeshSwap returning false, falls through to
					// ApplyAvatarGeometry with the part's mesh-swap setting.
					if (xInstance == null || !OnMeshSwap(xInstance, xCurrentGeometry))
						AvatarData.ApplyAvatarGeometry(AvAvatarCreator.mInstance, xCurrentGeometry, xCurrentGeometry._ParentBone, xCurrentGeometry._InstanceName, mPartData._MashSwapEnabled);

					// The instance is looked up again rather than reusing xInstance, which is null
					// when no instance existed before ApplyAvatarGeometry ran.
					if (xDefaultStyle != null)
					{
						// apply the default style...
						AvatarData.ApplyAvatarStyle(AvAvatarCreator.mInstance,
													xPartType,
													xDefaultStyle.pTextures,
													xDefaultStyle._Offsets,
													AvatarData.GetPartInstance(AvAvatarCreator.mInstance, xCurrentGeometry._ParentBone, xCurrentGeometry._InstanceName));
					}

					// now save this off into the database
                    int xFieldIndex = 0;
                    // Record-backed variations store element i of the "tfGeo" array for piece i.
                    // If the field is missing or the array is shorter than the geometry list,
                    // nothing is written for that piece.
                    if (variation.pVariationRecord != null)
                    {
                        xFieldIndex = variation.pVariationRecord.pTable.GetFieldIndex("tfGeo");
                        if (xFieldIndex != -1 && i < variation.pVariationRecord.GetArraySize(xFieldIndex))
                        {
                            string xGeometry = variation.pVariationRecord.GetArrayElementValue<string>(xFieldIndex, i);
                            AvAvatarCreator.mAvatarData.SetGeometry(xPartType, xGeometry, i);
                        }
                    }
                    else
                    {
                        // Without a record, every geometry name is written on each pass of the
                        // outer loop, so each slot ends with the same value as after one pass. For
                        // example, "a/b/c" is stored as "b/c", a name equal to "NULL" in any case
                        // is stored as it is, and a name such as "a/b" writes nothing.
                        for (int geoIndex = 0; geoIndex < variation.pGeometry.Length; geoIndex++)
                        {
                            string[] geoArgs = variation.pGeometry[geoIndex]._Name.Split('/');
                            if (geoArgs.Length == 3)
                            {
                                AvAvatarCreator.mAvatarData.SetGeometry(xPartType, geoArgs[1] + '/' + geoArgs[2], geoIndex);
                            }
                            else if (variation.pGeometry[geoIndex]._Name.Equals("NULL", StringComparison.OrdinalIgnoreCase))
                            {
                                AvAvatarCreator.mAvatarData.SetGeometry(xPartType, variation.pGeometry[geoIndex]._Name, geoIndex);
                            }
                        }
                    }

                    // The default style's texture and offset arrays are stored index by index from
                    // its record, skipping fields that the table lacks. A style without a record
                    // saves itself instead. These writes repeat for each geometry piece with the
                    // same values.
                    if (xDefaultStyle != null)
                    {
                        if (xDefaultStyle.pStyleRecord != null)
                        {
                            xFieldIndex = xDefaultStyle.pStyleRecord.pTable.GetFieldIndex("tfTexture");
                            if (xFieldIndex != -1)
                            {
                                for (int textureIndex = 0; textureIndex < xDefaultStyle.pStyleRecord.GetArraySize(xFieldIndex); textureIndex++)
                                {
                                    string xTexture = xDefaultStyle.pStyleRecord.GetArrayElementValue<string>(xFieldIndex, textureIndex);
                                    AvAvatarCreator.mAvatarData.SetStyleTexture(xPartType, xTexture, textureIndex);
                                }
                            }
                            xFieldIndex = xDefaultStyle.pStyleRecord.pTable.GetFieldIndex("tfOffset");
                            if (xFieldIndex != -1)
                            {
                                for (int offsetIndex = 0; offsetIndex < xDefaultStyle.pStyleRecord.GetArraySize(xFieldIndex); offsetIndex++)
                                {
                                    Vector3 xOffset = xDefaultStyle.pStyleRecord.GetArrayElementValue<Vector3>(xFieldIndex, offsetIndex);
                                    AvAvatarCreator.mAvatarData.SetStyleOffset(xPartType, xOffset, offsetIndex);
                                }
                            }
                        }
                        else
                        {
                            xDefaultStyle.SaveStyleToAvatar(AvAvatarCreator.mAvatarData, xPartType);
                            xDefaultStyle.SaveOffsetToAvatar(AvAvatarCreator.mAvatarData, xPartType);
                        }
                    }
				}
			}
			else
			{
				Debug.Log("NO GEOMETRY LIST FOUND!!");
			}
		}
		else
		{
			Debug.LogError("NO AVATAR INSTANCE!!");
		}
	}

	/// <summary>
	/// Delegates to the part data's SwapMesh, so mPartData must already be set by OnSelect. A false
	/// result makes OnSetGeometry apply the full geometry instead.
	/// </summary>
	public virtual bool OnMeshSwap( Transform inPartInstance, AvPart.Geometry inGeometry )
	{
		return mPartData.SwapMesh(inPartInstance, inGeometry);
	}

	/// <summary>
	/// The base handling runs first. A locked item then gets the parent window's locked feedback
	/// and changes nothing on the avatar; any other item goes to OnSelectItem.
	/// </summary>
	public override void ProcessSelected( UiItem item, int idx )
	{
		base.ProcessSelected( item, idx );
		
		UiAVCreator xParentWindow = mParentInterface as UiAVCreator;

		UiIAVItem xItem = (UiIAVItem)item.GetUserData();

		if (IsLocked(xItem) == true)
		{
			xParentWindow.ProcessLockedFeedback();
			return;
		}

		OnSelectItem(item);
	}
}

/// <summary>
/// Style tab for the shared "Mouth" styles. A picked style is drawn onto the head renderer's
/// _MainTex3 slot, and two texture names (slots 0 and 1) are recorded under "Mouth".
/// </summary>
public class UiAVMenuMouths : UiAVStyleMenu
{
	private bool mInitialized = false;
	/// <summary>
	/// Returns the head transform under the avatar instance. The path is "Head" when the head has
	/// no parent bone, otherwise bone "B" gives "B/Head". The result is null when there is no head
	/// part data or no avatar instance.
	/// </summary>
	public Transform GetPartInstance()
	{
		AvPart xPartData = AvPartAssets.GetPartData ("Head");
		if(xPartData != null)
		{
			if (AvAvatarCreator.mInstance != null)
			{
                string xParentBone = AvatarData.GetParentBone("Head", 0);
                string xName = xParentBone == "" ? "Head" : xParentBone + "/Head";
				return AvAvatarCreator.mInstance.transform.Find(xName);
			}
		}
		return null;
	}
	/// <summary>
	/// Hands out the shared mouth styles only on the first call that finds them. Every later call
	/// returns null.
	/// </summary>
	public override AvPart.StyleContainer InitializeStyles(UiAVPartMenu inPartMenu)
	{
		// if we havent initialized then...
		if (!mInitialized)
		{
			// go get the mouth data
			AvPart.SharedStyle xPartData = AvPartAssets.GetSharedStyle("Mouth");
			if (xPartData != null)
            {
				mInitialized = true;
				return xPartData;
			}
		}
		return null;
	}
	/// <summary>
	/// Reports success without building a geometry instance list, since the texture is written
	/// straight onto the head.
	/// </summary>
	public override bool InitializeGeometryInstanceList(UiAVPartMenu inPartMenu)
	{
		return true;
	}

	public override void ProcessSelected( UiItem item, int idx)
	{
		base.ProcessSelected(item, idx);
		
		UiAVCreator xParentWindow = mParentInterface as UiAVCreator;

		UiIAVItem xItem = (UiIAVItem)item.GetUserData();

		if (IsLocked(xItem) == true)
		{
			xParentWindow.ProcessLockedFeedback();
			return;
		}
		
		UiAVStyleItem xUiStyleItem = (UiAVStyleItem)item.GetUserData();
		AvPart.Style xStyle = xUiStyleItem.mStyle;

		Transform xPartInstance = GetPartInstance();

		if (xPartInstance != null)
		{
			Renderer xMeshRenderer = AvPart.Geometry.FindRenderer(xPartInstance);
			if (xMeshRenderer != null)
			{
				// Record-backed styles use their first loaded texture. Others use preset index 3,
				// the same slot UiAVMenuStyle draws into _MainTex3.
				if (xStyle.pStyleRecord != null)
				{
					xMeshRenderer.material.SetTexture("_MainTex3", xStyle.pTextures[0]);
				}
				else
				{
					xMeshRenderer.material.SetTexture("_MainTex3", xStyle.pPresets[3]);
				}
			}

			// Texture names 0 and 1 are each stored only when the "tfTexture" array has that many
			// elements.
			if (xStyle.pStyleRecord != null)
			{
				string xValue;
				int xFieldIndex = xStyle.pStyleRecord.pTable.GetFieldIndex("tfTexture");
				if ( 0 < xStyle.pStyleRecord.GetArraySize( xFieldIndex ) )
				{
					xValue = xStyle.pStyleRecord.GetArrayElementValue<string>(xFieldIndex, 0);
					AvAvatarCreator.mAvatarData.SetStyleTexture("Mouth", xValue, 0);
				}
				if (1 < xStyle.pStyleRecord.GetArraySize( xFieldIndex ) )
				{
					xValue = xStyle.pStyleRecord.GetArrayElementValue<string>(xFieldIndex, 1);
					AvAvatarCreator.mAvatarData.SetStyleTexture("Mouth", xValue, 1);
				}
			}
			else
			{
				// Without a record, slot 0 takes the "MouthOpen" texture name and slot 1 the
				// "MouthClosed" name, both with the path stripped.
				AvAvatarCreator.mAvatarData.SetStyleTexture("Mouth", xStyle.pStyleItem.GetTextureNameNoPath("MouthOpen"), 0);
				AvAvatarCreator.mAvatarData.SetStyleTexture("Mouth", xStyle.pStyleItem.GetTextureNameNoPath("MouthClosed"), 1);
			}
		}
	}
}

/// <summary>
/// Style tab for the shared "Eyes" styles. A picked style puts its open-eye texture on the head's
/// _MainTex2, gives the head's blink component both textures, and records two names under "Eyes".
/// </summary>
public class UiAVMenuEyes : UiAVStyleMenu
{
	private bool mInitialized = false;
	/// <summary>
	/// Resolves the head transform the same way as the mouth menu, but logs an error when the
	/// avatar instance is missing.
	/// </summary>
	public Transform GetPartInstance()
	{
		AvPart xPartData = AvPartAssets.GetPartData ("Head");
		if(xPartData != null)
		{
			if (AvAvatarCreator.mInstance != null)
			{
				string xParentBone = AvatarData.GetParentBone("Head", 0);
                string xName = xParentBone == "" ? "Head" : xParentBone + "/Head";
				return AvAvatarCreator.mInstance.transform.Find(xName);
			}
			else
			{
				Debug.LogError("NO AVATAR INSTANCE");
			}
		}
		return null;
	}
	/// <summary>
	/// Returns the shared eye styles only on the first call that finds them, and null from then on.
	/// </summary>
	public override AvPart.StyleContainer InitializeStyles(UiAVPartMenu inPartMenu)
	{
		// if we havent initialized then...
		if (!mInitialized)
		{
			// go get the eyes data
			AvPart.SharedStyle xPartData = AvPartAssets.GetSharedStyle("Eyes");
			if (xPartData != null)
            {
				mInitialized = true;
				return xPartData;
			}
		}
		return null;
	}

	public override bool InitializeGeometryInstanceList(UiAVPartMenu inPartMenu)
	{
		return true;
	}

	public override void ProcessSelected( UiItem item, int idx)
	{
		base.ProcessSelected(item, idx);

		UiAVCreator xParentWindow = mParentInterface as UiAVCreator;

		UiIAVItem xItem = (UiIAVItem)item.GetUserData();

		if (IsLocked(xItem) == true)
		{
			xParentWindow.ProcessLockedFeedback();
			return;
		}

		UiAVStyleItem xUiStyleItem = (UiAVStyleItem)item.GetUserData();
		AvPart.Style xStyle = xUiStyleItem.mStyle;

		Transform xPartInstance = GetPartInstance();

		if (xPartInstance != null)
		{
			Texture[] xTextures = null;
			// Both branches use index 0 for open and 1 for closed; only the source array differs
			// (loaded textures against presets). These match preset slots 0 and 1 in
			// UiAVMenuStyle.
			int xOpenMap = 0, xCloseMap = 1;
			if (xStyle.pStyleRecord != null)
			{
				xTextures = xStyle.pTextures;
				xOpenMap = 0;
				xCloseMap = 1;
			}
		    else
		    {
				xTextures = xStyle.pPresets;
				xOpenMap = 0;
				xCloseMap = 1;
			}

			Renderer xMeshRenderer = AvPart.Geometry.FindRenderer(xPartInstance);

			if (xMeshRenderer != null)
			{
				xMeshRenderer.material.SetTexture("_MainTex2", xTextures[xOpenMap]);
			}
			else
			{
				Debug.LogError("NO MESH RENDERER");
			}

            {
                // The blink component on the head receives both the open and the closed texture,
                // so it holds the pair that matches the new eye style.
                AvAvatarBlink xBlinkScript = xPartInstance.gameObject.GetComponent(typeof(AvAvatarBlink)) as AvAvatarBlink;
                if (xBlinkScript != null)
                {
                    xBlinkScript._EyesOpen = xTextures[xOpenMap];
                    xBlinkScript._EyesClosed = xTextures[xCloseMap];
                }
                else
                {
                    Debug.LogError("NO BLINK SCRIPT");
                }
            }

			// Stores up to two texture names from the record, each only when the array reaches
			// that index.
			if (xStyle.pStyleRecord != null)
			{
				string xValue = "";
				int xFieldIndex = xStyle.pStyleRecord.pTable.GetFieldIndex("tfTexture");
				if ( 0 < xStyle.pStyleRecord.GetArraySize( xFieldIndex ) )
				{
					xValue = xStyle.pStyleRecord.GetArrayElementValue<string>(xFieldIndex, 0);
					AvAvatarCreator.mAvatarData.SetStyleTexture("Eyes", xValue, 0);
				}
				if (1 < xStyle.pStyleRecord.GetArraySize( xFieldIndex ) )
				{
					xValue = xStyle.pStyleRecord.GetArrayElementValue<string>(xFieldIndex, 1);
					AvAvatarCreator.mAvatarData.SetStyleTexture("Eyes", xValue, 1);
				}
			}
			else
			{
				// Without a record, slot 0 takes the "EyesOpen" texture name and slot 1 the
				// "EyesClosed" name.
				AvAvatarCreator.mAvatarData.SetStyleTexture("Eyes", xStyle.pStyleItem.GetTextureNameNoPath("EyesOpen"), 0);
				AvAvatarCreator.mAvatarData.SetStyleTexture("Eyes", xStyle.pStyleItem.GetTextureNameNoPath("EyesClosed"), 1);
			}
		}
        else
        {
            Debug.LogError("NO PART INSTANCE");
        }
	}
}

/// <summary>
/// Style tab for the shared "Skin" styles. A picked style is applied as the avatar's skin, kept as
/// the default skin on its properties component, and its texture name is stored in skin slot 0.
/// </summary>
public class UiAVMenuSkin : UiAVStyleMenu
{
	private bool mInitialized = false;
	/// <summary>
	/// Returns the shared skin styles on the first call that finds them, and null from then on.
	/// </summary>
	public override AvPart.StyleContainer InitializeStyles(UiAVPartMenu inPartMenu)
	{
		// if we havent initialized then...
		if (!mInitialized)
		{
			// go get the skin data
			AvPart.SharedStyle xPartData = AvPartAssets.GetSharedStyle("Skin");
			if (xPartData != null)
            {
				mInitialized = true;
				return xPartData;
			}
		}
		return null;
	}

	public override bool InitializeGeometryInstanceList(UiAVPartMenu inPartMenu)
	{
		return true;
	}

	public override void ProcessSelected( UiItem item, int idx)
	{
		base.ProcessSelected(item, idx);
		
		UiAVCreator xParentWindow = mParentInterface as UiAVCreator;

		UiIAVItem xItem = (UiIAVItem)item.GetUserData();

		if (IsLocked(xItem) == true)
		{
			xParentWindow.ProcessLockedFeedback();
			return;
		}
		

		UiAVStyleItem xUiStyleItem = (UiAVStyleItem)item.GetUserData();
		AvPart.Style xStyle = xUiStyleItem.mStyle;

		// Record-backed styles use texture 0. Others use preset index 4, the skin slot used by
		// UiAVMenuStyle. If the chosen array is empty, the texture stays null and null is applied.
		Texture xTexture = null;
		if (xStyle.pStyleRecord != null)
		{
			if (xStyle.pTextures.Length > 0)
			{
				xTexture = xStyle.pTextures[0];
			}
		}
		else
		{
			if (xStyle.pPresets.Length > 0)
			{
				xTexture = xStyle.pPresets[4];
			}
		}

        // The skin goes through ApplyAvatarStyle as a one-element texture array, with no offsets
        // and no part instance.
        Texture[] xNewTextures = new Texture[1];
        xNewTextures[0] = xTexture;
        AvatarData.ApplyAvatarStyle(AvAvatarCreator.mInstance, "Skin", xNewTextures, null, null);

        // The same texture is stored as the avatar properties' default skin when that component
        // exists.
        if (AvAvatarCreator.mInstance != null)
        {
            AvAvatarProperties xAvatarProps = AvAvatarCreator.mInstance.GetComponent(typeof(AvAvatarProperties)) as AvAvatarProperties;
            if (xAvatarProps != null)
            {
                xAvatarProps._DefaultSkin = xTexture;
            }
        }
		// The record path stores texture name 0 when the array has one. Otherwise the style item's
		// "Skin" texture name is stored.
		if (xStyle.pStyleRecord != null)
		{
			string xValue = "";
			int xFieldIndex = xStyle.pStyleRecord.pTable.GetFieldIndex("tfTexture");
			if ( 0 < xStyle.pStyleRecord.GetArraySize( xFieldIndex ) )
			{
				xValue = xStyle.pStyleRecord.GetArrayElementValue<string>(xFieldIndex, 0);
				AvAvatarCreator.mAvatarData.SetStyleTexture("Skin", xValue, 0);
			}
		}
		else
		{
			AvAvatarCreator.mAvatarData.SetStyleTexture("Skin", xStyle.pStyleItem.GetTextureNameNoPath("Skin"), 0);
		}
	}
}

/// <summary>
/// Head tab that keeps the head's _MainTex2 and _MainTex3 textures across a mesh swap, so face
/// markings and brows survive a geometry change.
/// </summary>
public class UiAVMenuHeads : UiAVPartMenu
{
	public override string GetPartType() { return "Head"; }
	public override bool OnMeshSwap(Transform inPartInstance, AvPart.Geometry inGeometry)
	{
        Texture xFaceMarkTexture = null;
        Texture xBrowsTexture = null;

        // face markings (eyelashes, blush) and brows may both be tracking on the same texture
        // for display performance reasons, this texture will be shared between multiple heads
        // so we need to save off the texture before mesh swapping again... in the case of loading an 
        // existing avatar, this texture will already be set on the head using the style
        Renderer xRenderer = AvPart.Geometry.FindRenderer(inPartInstance);
        // Both textures are read before the swap. With no renderer they stay null and nothing is
        // restored.
        if (xRenderer != null)
        {
            xFaceMarkTexture = xRenderer.material.GetTexture("_MainTex2");
		    xBrowsTexture = xRenderer.material.GetTexture("_MainTex3");
        }

		// Textures are restored onto the renderer found before the swap, and only when the swap
		// succeeded. On failure, OnSetGeometry applies the full geometry and these textures are
		// not put back.
		if (base.OnMeshSwap(inPartInstance, inGeometry))
		{
            // and now restore the texture
		    if (xFaceMarkTexture != null)
		    {
                xRenderer.material.SetTexture("_MainTex2", xFaceMarkTexture);
		    }
		    if (xBrowsTexture != null)
		    {
                xRenderer.material.SetTexture("_MainTex3", xBrowsTexture);
		    }
		    return true;
		}
		return false;
	}
}

public class UiAVMenuHair : UiAVPartMenu
{
	public override string GetPartType() { return "Hair";}
}

public class UiAVMenuTops : UiAVPartMenu
{
	public override string GetPartType() { return "Top"; }
	/// <summary>
	/// After this call, UiAVMenuStyle.InitializeStyles gets null from this menu until another
	/// variation is picked.
	/// </summary>
	public void ClearCurrentVariation()
	{
		mCurrentVariation = null;
	}
}

public class UiAVMenuLegs : UiAVPartMenu
{
	public override string GetPartType() { return "Legs"; }
	public void ClearCurrentVariation()
	{
		mCurrentVariation = null;
	}
}

public class UiAVMenuShoes : UiAVPartMenu
{
	public override string GetPartType() { return "Feet"; }
	public void ClearCurrentVariation()
	{
		mCurrentVariation = null;
	}
}

public class UiAVMenuHats : UiAVPartMenu
{
	public override string GetPartType() { return "Hat"; }
	public void ClearCurrentVariation()
	{
		mCurrentVariation = null;
	}
}

/// <summary>
/// Button user data for a style, mirroring UiAVVariationItem. It is marked pending when the style
/// is not READY at construction.
/// </summary>
public class UiAVStyleItem : UiItemUserData, UiIAVItem
{
	public AvPart.Style mStyle;

	private bool mAssetsPending = false;
	public UiAVStyleItem(AvPart.Style inStyle)
	{
		mStyle = inStyle;

		if (inStyle.pState != AvPart.State.READY)
		{
			mAssetsPending = true;
		}
	}
	public bool pAssetsPending
	{
		get { return mAssetsPending; }
		set { mAssetsPending = value; }
	}
	public bool pIsLocked
	{
		get { return mStyle.pLocked; }
	}
    public string pName
    {
        get { return mStyle._Name; }
    }
	public Texture pIcon
	{
		get { return mStyle.pIcon; }
	}
	public int pItemId
	{
		get { return mStyle.pStyleItem.ItemId; }
	}
	public AvPart.State pState
	{
		get { return mStyle.pState; }
	}
	public void Load()
	{
		mStyle.Load();
	}
}

/// <summary>
/// Style tab that works on whichever part menu was passed last to InitializeStyles. It applies the
/// picked style to the geometry instances, uses preset slots for eye, mouth and skin textures, and
/// records the style in mAvatarData.
/// </summary>
public class UiAVMenuStyle : UiAVStyleMenu
{
	private AvPart.Variation mCurrentVariation = null;
	private UiAVPartMenu mCurrentPartMenu;

    // sync menus are used to clear the 'selected' image when the items 
    // it derives from are changed in the style tab


	private UiAVMenuEyes mEyesMenu = null;
	private UiAVMenuMouths mMouthsMenu = null;

	private UiAVMenuSkin mSkinMenu = null;

	/// <summary>
	/// The sibling eyes, mouth and skin menus are looked up on each call until found. The part menu
	/// is stored, and its current variation is returned as the style container, or null when none
	/// is selected.
	/// </summary>
	public override AvPart.StyleContainer InitializeStyles(UiAVPartMenu inPartMenu)
	{
		if (mEyesMenu == null)
        {
			mEyesMenu = gameObject.GetComponent(typeof(UiAVMenuEyes)) as UiAVMenuEyes;
		}

		if (mMouthsMenu == null)
        {
			mMouthsMenu = gameObject.GetComponent(typeof(UiAVMenuMouths)) as UiAVMenuMouths;
		}

		if (mSkinMenu == null)
        {
			mSkinMenu = gameObject.GetComponent(typeof(UiAVMenuSkin)) as UiAVMenuSkin;
		}

		// save the current part for style use. we need this part to determine which variation to
		// use and which geometry to reference when applying styles

		mCurrentPartMenu = inPartMenu;

		mCurrentVariation = inPartMenu.GetCurrentVariation();

		if (mCurrentVariation != null)
		{
			// return the full list of styles and their information
			return mCurrentVariation;
		}
		return null;
	}
	/// <summary>
	/// Pre-selects the button whose style name matches the part menu's current style, which is the
	/// default set by OnSetGeometry or the last one picked. InitializeStyles must run first so
	/// mCurrentPartMenu is set.
	/// </summary>
	public override void OnAddStyleItem(UiItem inItem, AvPart.Style inStyle)
	{
		base.OnAddStyleItem(inItem, inStyle);

		if (mCurrentPartMenu.GetCurrentStyle() == inStyle._Name)
		{
			base.SetSelectedItem(inItem);
		}
	}


	/// <summary>
	/// Locked styles only trigger the parent window's feedback. Otherwise the style name is stored
	/// on the part menu, textures are applied, and the style is saved.
	/// </summary>
	public override void ProcessSelected( UiItem item, int idx)
	{
		base.ProcessSelected(item, idx);
		
		UiAVCreator xParentWindow = mParentInterface as UiAVCreator;

		UiIAVItem xItem = (UiIAVItem)item.GetUserData();

		if (IsLocked(xItem) == true)
		{
			xParentWindow.ProcessLockedFeedback();
			return;
		}

		UiAVStyleItem xUiStyleItem = (UiAVStyleItem)item.GetUserData();

		// The cast throws for user data of another type, so this check only catches null user
		// data.
		if (xUiStyleItem != null)
		{
			string xPartType = mCurrentPartMenu.GetPartType();
			AvPart.Style xStyle = xUiStyleItem.mStyle;

			// set the current style to be the new one...
			mCurrentPartMenu.SetCurrentStyle(xStyle._Name);
			
			int i = 0;
			int j = 0;

			// All texturing and all saving sit inside this check, so a null instance list leaves
			// both the avatar and its data unchanged.
			if (mGeometryInstanceList != null)
			{
				// cache the last texture found incase the texture array is null
				// or shorter than the geometry list...
				Texture xDefaultTexture = null;
				Texture[] xStyleTextureList = xStyle.pTextures;

				// Instance i takes style texture i, and instances past the end reuse the last
				// texture found. For example, textures [A,B] over three instances give A, B, B,
				// and a null texture list gives null to all.
				for (i = 0; i < mGeometryInstanceList.Length; i++)
				{
					Transform xCategory = mGeometryInstanceList[i];

					if (xCategory != null)
					{
						// the first thing we want to do is make sure we got a valid renderer
						Renderer xGeometryRenderer = AvPart.Geometry.FindRenderer(xCategory);
						// A missing renderer aborts the whole selection before anything is saved.
						// Instances earlier in the list keep their new texture.
						if (xGeometryRenderer == null)
						{
							Debug.LogError("ERROR: UNABLE TO FIND MESH RENDERER: " + xCategory.name);
							return;
						}

						if (xStyleTextureList != null && i < xStyleTextureList.Length)
						{
							xDefaultTexture = xStyleTextureList[i];
						}

						// Every material on the renderer gets the texture, not just the first.
						foreach (Material mat in xGeometryRenderer.materials)
						{
							mat.SetTexture("_MainTex", xDefaultTexture);
						}

						// Offsets and presets apply only to an instance named exactly "Head".
						if (xCategory.name == "Head")
						{

							Vector3[] xOffsetList = xStyle._Offsets;
							if (xOffsetList != null)
							{
								if (xOffsetList.Length > 0)
								{
									// Offset 0 moves _MainTex2 and offset 1 moves _MainTex3, using
									// only x and y. Further offsets are ignored.
									for (j = 0; j < xOffsetList.Length; j++)
									{
										switch (j)
										{
											case 0:
												xGeometryRenderer.material.SetTextureOffset("_MainTex2", new Vector2(xOffsetList[j].x, xOffsetList[j].y));
												break;
											case 1:
												xGeometryRenderer.material.SetTextureOffset("_MainTex3", new Vector2(xOffsetList[j].x, xOffsetList[j].y));
												break;
										}
									}
								}
							}
							
							Texture[] xPresetList = xStyle.pPresets;
							
							if (xPresetList != null)
							{
								AvAvatarBlink xBlinkScript = xCategory.gameObject.GetComponent(typeof(AvAvatarBlink)) as AvAvatarBlink;
								// Preset slots map as follows: 0 is the open eyes (_MainTex2 and
								// the blink component's open texture), 1 is the closed eyes (blink
								// only), 2 is not displayed, 3 is the mouth (_MainTex3) and 4 is
								// the skin. Selections in the matching menus are cleared because
								// the preset overrides them.
								for (j = 0; j < xPresetList.Length; j++)
								{
									switch (j)
									{
										case 0:
											xGeometryRenderer.material.SetTexture("_MainTex2", xPresetList[j]);
											if (xBlinkScript != null)
											{
												xBlinkScript._EyesOpen = xPresetList[j];
											}
											if (mEyesMenu != null)
											{
												mEyesMenu.SetSelectedItem(null);
											}
											break;
										case 1:
											if (xBlinkScript != null)
											{
												xBlinkScript._EyesClosed = xPresetList[j];
											}
											break;
										case 2:
											break;
										case 3:
											xGeometryRenderer.material.SetTexture("_MainTex3", xPresetList[j]);
											if (mMouthsMenu != null)
											{
												mMouthsMenu.SetSelectedItem(null);
											}
											break;
										case 4:
											// The skin preset is set as a global shader texture,
											// so every material that reads _MultiLayerGlobal sees
											// it, and it also becomes the avatar's default skin.
											Shader.SetGlobalTexture("_MultiLayerGlobal", xPresetList[j]);
											if (mSkinMenu != null)
											{
												mSkinMenu.SetSelectedItem(null);
											}
											if (AvAvatarCreator.mInstance != null)
                                            {
												AvAvatarProperties xAvatarProps = AvAvatarCreator.mInstance.GetComponent(typeof(AvAvatarProperties)) as AvAvatarProperties;
												if (xAvatarProps != null)
                                                {
													xAvatarProps._DefaultSkin = xPresetList[j];
												}
											}
											break;
									}
								}
							}
						}
					}
				}

				// Record-backed styles store textures and offsets under the part type index by
				// index. "tfPreset" elements 0 and 1 go to the "Eyes" slots, 2 and 3 to the
				// "Mouth" slots, and 4 to "Skin"; further elements are ignored.
				if (xStyle.pStyleRecord != null)
				{
					string xValue = "";
					int xFieldIndex = xStyle.pStyleRecord.pTable.GetFieldIndex("tfTexture");
					if (xFieldIndex != -1)
					{
						for (i = 0; i < xStyle.pStyleRecord.GetArraySize( xFieldIndex ); i++)
						{
							xValue = xStyle.pStyleRecord.GetArrayElementValue<string>(xFieldIndex, i);
							// only the head changes with this style change and it isnt one of the ones we are changing here.
							// so that is why we can safely use mCurrentPartMenu.GetPartType() here
							AvAvatarCreator.mAvatarData.SetStyleTexture(mCurrentPartMenu.GetPartType(), xValue, i);
						}
					}
					xFieldIndex = xStyle.pStyleRecord.pTable.GetFieldIndex("tfOffset");
					if (xFieldIndex != -1)
					{
						for (i = 0; i < xStyle.pStyleRecord.GetArraySize( xFieldIndex ); i++)
						{
							Vector3 xOffset = xStyle.pStyleRecord.GetArrayElementValue<Vector3>(xFieldIndex, i);
							// only the head changes with this style change and it isnt one of the ones we are changing here.
							// so that is why we can safely use mCurrentPartMenu.GetPartType() here
							AvAvatarCreator.mAvatarData.SetStyleOffset( mCurrentPartMenu.GetPartType(), xOffset, i);
						}
					}
					xFieldIndex = xStyle.pStyleRecord.pTable.GetFieldIndex("tfPreset");
					if (xFieldIndex != -1)
					{
						for (i = 0; i < xStyle.pStyleRecord.GetArraySize( xFieldIndex ); i++)
						{
							string xTexture = xStyle.pStyleRecord.GetArrayElementValue<string>(xFieldIndex, i);
							switch (i)
							{
								case 0:
									AvAvatarCreator.mAvatarData.SetStyleTexture("Eyes", xTexture, 0);
									break;
								case 1:
									AvAvatarCreator.mAvatarData.SetStyleTexture("Eyes", xTexture, 1);
									break;
								case 2:
									AvAvatarCreator.mAvatarData.SetStyleTexture("Mouth", xTexture, 0);
									break;
								case 3:
									AvAvatarCreator.mAvatarData.SetStyleTexture("Mouth", xTexture, 1);
									break;
								case 4:
									AvAvatarCreator.mAvatarData.SetStyleTexture("Skin", xTexture, 0);
									break;
							}
						}
					}
				}
				else
				{
					// Styles without a record save their textures, offsets and presets through
					// their own methods.
					xStyle.SaveStyleToAvatar(AvAvatarCreator.mAvatarData, xPartType);
					xStyle.SaveOffsetToAvatar(AvAvatarCreator.mAvatarData, xPartType);
					xStyle.SavePresetToAvatar(AvAvatarCreator.mAvatarData);
				}
			}
		}
	}
}
