/*
 * Wraps a Unity AssetBundle so callers read its name, main asset and contents through one object,
 * which answers with an empty name or null whenever no bundle is held. Bundles created with a file
 * name and index can later be released by passing that pair to UnloadAssetBundle. Bundles wrapped
 * from a bare AssetBundle are never released by Unload and stay referenced.
 */
using UnityEngine;

/// <summary>
/// Resource item.
/// </summary>
public class RsBundle
{
	private	AssetBundle	mAssetBundle;
	private	string		mBundleFile;
	/// <summary>
	/// -1 marks a wrapper with no file index, and that makes Unload do nothing.
	/// </summary>
	private	int			mBundleIndex	= -1;
	
	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <value>The name.</value>
	public string name
	{
		get
		{
			if ( mAssetBundle != null )
			{
				return mAssetBundle.name;
			}
			
			// Returned both before a bundle is set and after Unload has cleared it.
			return "";
		}
	}
	
	/// <summary>
	/// Gets the main asset.
	/// </summary>
	/// <value>The main asset.</value>
	public Object mainAsset
	{
		get
		{
			if ( mAssetBundle != null )
			{
				return mAssetBundle.mainAsset;
			}
			
			return null;
		}
	}
	
	/// <summary>
	/// Loads the asset.
	/// </summary>
	/// <returns>The asset.</returns>
	/// <param name="name">Name.</param>
	public Object Load( string name )
	{
		if ( mAssetBundle != null )
		{
			return mAssetBundle.Load( name );
		}
		
		return null;
	}
	
	/// <summary>
	/// Loads the object.
	/// </summary>
	/// <returns>The object.</returns>
	/// <param name="name">Name.</param>
	/// <param name="type">Type.</param>
	public Object Load( string name, System.Type type )
	{
		if ( mAssetBundle != null )
		{
			return mAssetBundle.Load( name, type );
		}
		
		return null;
	}
	
	/// <summary>
	/// Loads all assets with the specified type.
	/// </summary>
	/// <returns>The all.</returns>
	/// <param name="type">Type.</param>
	public Object[] LoadAll( System.Type type )
	{
		if ( mAssetBundle != null )
		{
			return mAssetBundle.LoadAll( type );
		}
		
		return null;
	}
	
	/// <summary>
	/// Loads all assets.
	/// </summary>
	/// <returns>The all.</returns>
	public Object[] LoadAll()
	{
		if ( mAssetBundle != null )
		{
			return mAssetBundle.LoadAll();
		}
		
		return null;
	}
	
	/// <summary>
	/// Unloads the bundle.
	/// </summary>
	public void Unload()
	{
		// Passes false, though the flag has no effect on the path Unload takes.
		Unload( false );
	}
	
	/// <summary>
	/// Unloads the bundle from its DVD file if it was created with a bundle file and index.
	/// </summary>
	/// <param name="unloadAllLoadedObjects">Unload all loaded objects?</param>
	public void Unload( bool unloadAllLoadedObjects )
	{
		// All three are required. Clearing mAssetBundle afterwards makes a second Unload a no-op
		// and makes every loader and property return null or an empty name.
		if ( mAssetBundle != null &&
			 mBundleFile != null &&
			 mBundleIndex != -1 )
		{
			WiiDVDFile.UnloadAssetBundle( mBundleFile, mBundleIndex );
			mAssetBundle = null;
		}
	}
	
	/// <summary>
	/// Creates the reference.
	/// </summary>
	/// <returns>The reference.</returns>
	/// <param name="inBundle">In bundle.</param>
	public static RsBundle CreateReference( AssetBundle inBundle )
	{
		// Only the bundle is stored. With mBundleFile null and mBundleIndex -1, Unload will never
		// release it.
		RsBundle	bundle		= new RsBundle();
		
		bundle.mAssetBundle	= inBundle;
		
		return bundle;
	}
	
	/// <summary>
	/// Creates the reference.
	/// </summary>
	/// <returns>The reference.</returns>
	/// <param name="inBundle">In bundle.</param>
	public static RsBundle CreateReference( AssetBundle inBundle, string inBundleFile, int inBundleIndex )
	{
		// The file and index are handed back to UnloadAssetBundle later, so they must identify
		// where this bundle came from.
		RsBundle	bundle			= new RsBundle();
		
		bundle.mAssetBundle			= inBundle;
		bundle.mBundleFile			= inBundleFile;
		bundle.mBundleIndex			= inBundleIndex;
		
		return bundle;
	}
}
