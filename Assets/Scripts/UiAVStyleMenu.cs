using UnityEngine;


public class UiAVStyleMenu : UiAVMenu
{
	protected AvPart.StyleContainer mStyleContainer;
	
	protected Transform[] mGeometryInstanceList;
	public string      _TutTableName = "";
	
	// ADD METHODS IN CHILD CLASSES! //
	public virtual AvPart.StyleContainer InitializeStyles(UiAVPartMenu inPartMenu) { return null; }
	
	public virtual bool InitializeGeometryInstanceList(UiAVPartMenu inPartMenu)
	{
		mGeometryInstanceList = null;
		AvPart.Variation lVariation = inPartMenu.GetCurrentVariation();
		if( lVariation != null && AvAvatarCreator.mInstance != null )
		{
			AvPart.Variation lCurrentVariation = inPartMenu.GetCurrentVariation();
			AvPart.Geometry[] lGeometryList = lCurrentVariation.pGeometry;
			if( lGeometryList != null )
			{
				mGeometryInstanceList = new Transform[lGeometryList.Length];
				for( int i = 0; i < lGeometryList.Length; i++ )
				{
					AvPart.Geometry lGeometry = lGeometryList[ i ];
					
					// GET THE CORRECT INSTANCE BONE NAME THAT WAS USED WHEN THE AVATAR WAS SPAWNED FOR THIS GEOMETRY!
					string lInstanceName = ( lGeometry._ParentBone != "" ) ? lGeometry._ParentBone + "/" + lGeometry._InstanceName : lGeometry._InstanceName;
					
					// FIND THE INSTANCE FROM INSIDE THE AVATAR CREATOR!
					Transform lInstance = AvAvatarCreator.mInstance.transform.Find( lInstanceName );
					
					if( lInstance != null )
					{
						mGeometryInstanceList[ i ] = lInstance;
					}
					else
					{
						mGeometryInstanceList[ i ] = null;
					}
				}
			}
		}
		
		// DO SOME CHECKING!
		if( mGeometryInstanceList != null && mGeometryInstanceList.Length > 0 )
		{
			return true;
		}
		return false;
	}
	
	public UiItem AddNewLoadingItem()
	{
		UiItem lLoadingItem = null;
		
		// OPTIONAL!
		if( _LoadingItemName != "" )
		{
			// DUPLICATE NEW ITEM, CHANGE POSITION AND ADD TO MENU!
			lLoadingItem = UiCursorManager.pCursorManager.DuplicateItem( _LoadingItemName );
			lLoadingItem.SetVisibility( true );
			lLoadingItem.SetPosition( _ItemRect.x, _ItemRect.y );
			lLoadingItem.SetPriority( _Priority );
		}
		else
		{
			lLoadingItem = new UiButton( (Texture)null, _ItemRect.x, _ItemRect.y, _Priority );
		}
		lLoadingItem.SetScaleInPixels( _IconSize.x, _IconSize.y );
		AddItem( lLoadingItem );
		lLoadingItem.SetInteractive( false );
		
		return lLoadingItem;
	}
	
	public void AddStyleMenuItem( AvPart.Style inStyle )
	{
		// IGNORE LOCKED ITEMS WHEN NOT USING THE DB!
		if( !AvPartAssets.mUseDB && inStyle.pLocked == true )
		{
			return;
		}
		
		// HAS NAME?
		if( inStyle._Name != null )
		{
			if( inStyle._Name.Equals( "" ) == false )
			{
				// CHECK FOR AN EXISTING LOADING OBJECT!
				bool lCreateLoadingObject = true;
				UiItem lLastItem = FindLastItem();
				if( lLastItem != null )
				{
					// IF THIS IS AN IMAGE ITEM, WE ARE ALREADY READY TO GO!
					if( lLastItem.GetUserData() == null )
					{
						// THERE'S NO STYLE CONTAINER, WHICH MEANS STYLES PROBABLY WEREN'T INITIALIZED CORRECTLY SO THERES NO NEED TO CREATE A LOADING OBJECT!
						if( mStyleContainer == null )
						{
							lCreateLoadingObject = false;
						}
						// HOWEVER, WE STILL USE THIS STYLE EXIST LOGIC JUST IN CASE THINGS GO SOUTH ON US!
						else if( mStyleContainer.pHasPendingStyles == false )
						{
							lCreateLoadingObject = false;
						}
					}
					// EVERYTHING'S PENDING!
					else
					{
						lLastItem = null;
					}
				}
				// NEW LOADING OBJECT!
				if( lCreateLoadingObject == true )
				{
					UiItem lLoadingItem = AddNewLoadingItem();
					if( lLastItem == null )
					{
						lLastItem = lLoadingItem;
					}
				}

				// UPDATE ITEM!
				OnAddStyleItem( lLastItem, inStyle );
			}
			else 
			{
				Debug.Log ( "ERROR: STYLE DATA HAS NO NAME!" );
			}
		}
		else
		{
			Debug.Log ( "ERROR: STYLE NAME IS NULL!" );
		}
	}
	
	public virtual void OnAddStyleItem( UiItem inItem, AvPart.Style inStyle )
	{
		UiAVStyleItem lNewStyle = new UiAVStyleItem( inStyle );
		inItem.SetUserData( lNewStyle );
		inItem.SetCenterReg( true );
		// CHECK TO MAKE SURE IMAGE ASSETS ARE AVAILABLE!
		if( lNewStyle.pAssetsPending == true )
		{
			mAssetsPending = true;
			inItem.SetInteractive( false );
		}
		// END CHECK TO MAKE SURE IMAGE ASSETS ARE AVAILABLE!
		
		// ARE ASSETS READY FOR ACTION? GRAB THE ICON AND START PROCESSING!
		else
		{
			// STYLE IMAGE DATA READY, SET YO ICON!
			inItem.SetTexture( inStyle.pIcon );
			
			// IF THERE'S STUFF ATTACHED TO THIS ITEM THAT IS RESOLVED, REMOVE IT!
			inItem.ClearChildItems();
			inItem.SetInteractive( true );
			
			if( UiAVCreator._IDSkinStatic != null )
			{
				inItem.SetToolTip(inStyle.pStyleItem.ItemId.ToString(), UiAVCreator._IDSkinStatic, 30, -50, (AudioClip)null );
			}
			Debug.LogError("Added" + inStyle.pStyleItem.ItemId.ToString());
			// ARE WE LOCKED?
			if( IsLocked( lNewStyle ) )
			{
				// CREATE LOCK OVERLAY ITEM!
				UiItem lLockItem = new UiItem( mMainUI._LockTexture, 20, 20, 0 );
				lLockItem.SetCenterReg( true );
				lLockItem.SetInteractive ( false );
				inItem.AddChildItem( lLockItem );
				inItem.SetInteractive( true );
			}
		}
	}
	
	// THE PROGRESSIVE STYLE DATA LOAD HASN'T START! WAIT UNTIL CALLBACK!
	public void OnPartEvent( AvPart.EventType inType, string inName, object inData )
	{
		switch( inType )
		{
			case AvPart.EventType.STYLE_ADDED:
			{
				AddStyleMenuItem( (AvPart.Style)inData );
				break;
			}
			case AvPart.EventType.VARIATION_ADDED:
			{
				Debug.Log ( "STYLE MENU VARIATION UPDATE EVENT: " + inName ) ;
				break ;
			}
		}
	}
	
	public void OnSelect( UiAVPartMenu inPartMenu )
	{
		// INIT GEOMETRY LIST!
		if( InitializeGeometryInstanceList( inPartMenu ) == true )
		{
			mStyleContainer = InitializeStyles( inPartMenu );
			if( mStyleContainer != null )
			{
				// REMOVE ALL OLD ITEMS!
				ClearItems();

				// TIE STYLE MENU INTO EVENT SYSTEM!
				mStyleContainer.mEventDelegate.Add( new AvPart.EventHandler( OnPartEvent ) );
				
				// ADD STYLE ITEMS!
				if( mStyleContainer._Styles != null )
				{
					foreach( AvPart.Style lStyle in mStyleContainer._Styles )
					{
						// ADD STYLE MENU ITEM
						AddStyleMenuItem( lStyle );
					}
				}
				
				// HIT THE GAS!
				mStyleContainer.SetupStyles();
				
				// ARE WE WAITING FOR CALLBACKS FROM EXTERNAL ASSET ITEMS? - IF SO, ADD AN EMPTY SLOT, OR A LOADING ICON WAITING FOR CALLBACKS!
				// MONITOR FOR CALLBACK WITH EVENT SYSTEM!
				if( mStyleContainer.pHasPendingStyles == true )
				{
					// MANUALLY ADD A LAST ITEM AS A BLANK FILLER - WILL BE INITIALIZED PROPERLY WHEN A NEW STYLE IS ADDED!
					AddNewLoadingItem();
				}
			}
			else
			{
				Debug.Log( "WARNING: NO STYLE DATA FOR MENU OR STYLE WAS PREVIOUSLY INITIALIZED!" );
			}
		}
		else
		{
			Debug.Log ( "ERROR: NO PART DATA FOR MENU!" );
		}
	}
	

	
}
