/*
 * Keeps an index that gives each bundle name a unique ushort ID, handing out IDs one at a time
 * after mLastIndex. The index is saved with BinaryFormatter and read back from a file or a byte
 * buffer through WiiBundleDataBinder, and it can also be written out as a readable text listing.
 * File loading, saving, text export and adding entries only do work in the editor. The byte-buffer
 * Load and the Find methods work anywhere, so a player build can only read an index the editor
 * produced.
 */
using System;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[Serializable]
//this is used to store a WiiBundleIndex structure in a file
//the Unity build process will create the Wii index file (which is simply a text file) and store it at the top level of the NAND parition
public class WiiBundleData
{
    WiiBundleEntry[]	mEntryList;
    ushort				mLastIndex;
	
	public WiiBundleData()
	{
		//initial data
		mEntryList = new WiiBundleEntry[0];
		// The first ID that AddOrFindEntry hands out is this value plus one, so a fresh index
		// starts at 101.
		mLastIndex = 100;		//starting index for Custom data
	}

	//last index handed out
	public ushort LastIndex
	{
		// Lowering this value can make AddOrFindEntry hit an ID that is already taken, and it then
		// refuses to add.
		get { return mLastIndex; }
		set { mLastIndex = value; }
	}
	
	//list of bundle entries
	public WiiBundleEntry[] EntryList
	{
		get { return mEntryList; }
		set { mEntryList = value; }
	}

    //returns WiiBundleData from a file
    public static WiiBundleData Load(string inFileName)
    {
		// Outside the editor the file is never opened and the result is always null.
		if (Application.isEditor)
		{
			FileStream lStreamRead = null;
			
		    try
		    {
				lStreamRead = new System.IO.FileStream(inFileName, FileMode.Open);
				BinaryFormatter lBinaryFormatter   = new BinaryFormatter();
				lBinaryFormatter.Binder = new WiiBundleDataBinder();
				WiiBundleData   lBundleData		   = (WiiBundleData)lBinaryFormatter.Deserialize(lStreamRead);
				
				lStreamRead.Close();
				
		        return lBundleData;
		    }
		    catch (Exception e)
		    {
		        // Any failure, such as a missing file, a bad format or a type the binder rejects,
		        // is logged and turns into a null result rather than an exception.
		        Debug.Log("WiiBundleData.Load exception: " + e.ToString());
				if (lStreamRead != null)
					lStreamRead.Close();
		        return null;
		    }
		}
		return null;
    }

    //returns WiiBundleData from a byte[]
    //Unity5:this is called on the WII
    public static WiiBundleData Load(byte[] inBuffer)
    {
        // This overload has no try block, so a bad buffer throws to the caller instead of
        // returning null.
        MemoryStream lStreamRead              = new MemoryStream(inBuffer);
        BinaryFormatter lBinaryFormatter      = new BinaryFormatter();
        lBinaryFormatter.Binder               = new WiiBundleDataBinder();
        WiiBundleData   lBundleData           = (WiiBundleData)lBinaryFormatter.Deserialize(lStreamRead);
		
        lStreamRead.Close();

        return lBundleData;
    }
    
    //save out a file based off of this structure
    public void Save(string inFileName)
    {
		if (Application.isEditor)
		{
			//======== save out the binary file ========	
	        MemoryStream lStreamWrite          = new MemoryStream();
	        BinaryFormatter lBinaryFormatter   = new BinaryFormatter();

	        // Serializing into memory before opening the file means an exception here propagates
	        // before FileMode.Create truncates any existing file.
	        lBinaryFormatter.Serialize(lStreamWrite, this);
			
			FileStream lStreamFile             = null;

	        try
	        {
				lStreamFile = new System.IO.FileStream(inFileName, FileMode.Create);
			    lStreamWrite.WriteTo(lStreamFile);
				
		        lStreamFile.Close();
	        }
	        catch (Exception e)
	        {
				Debug.LogError("ERROR: WiiBundleData.Save exception: " + e.ToString());
				if (lStreamFile != null)
					lStreamFile.Close();
	        }
		}
    }
       
    //Unity5:this is the function used to save a file that can be viewed during dev for debugging
    public void ExportToText(string inFileName)
    {
		if (Application.isEditor)
		{
			FileStream lStreamFile				 = null;

			try
			{
				//======== save out the text file ========
				lStreamFile					     = new System.IO.FileStream(inFileName, FileMode.Create);

				StreamWriter lWriter		 = new StreamWriter(lStreamFile);
				
				lWriter.WriteLine("================ Wii Bundle Index Data ================");

				foreach(WiiBundleEntry lEntry in mEntryList)
				{
					// Writes one line per entry, ID first and then bundle name, in array order
					// rather than sorted by ID.
					lWriter.WriteLine("Index: " + lEntry.Index + " \t\tBundle: " + lEntry.Name);
				}
				
				// Closing the writer flushes its buffered text into the stream, so it must come
				// before the stream is closed.
				lWriter.Close();
				lStreamFile.Close();
			}
			catch (Exception e)
			{
				Debug.LogError("ERROR: WiiBundleData.ExportToText exception: " + e.ToString());
				if (lStreamFile != null)
					lStreamFile.Close();
			}
		}
    }

	//add a bundle name to the index list
    public WiiBundleEntry AddOrFindEntry(string inBundleName)
    {
		// Returns the existing entry when the name is already indexed, so repeated calls for one
		// bundle keep the same ID.
		if (Application.isEditor)
		{
			//find bundle in list
			WiiBundleEntry lEntry 			= FindEntry(inBundleName);
			if (lEntry == null)
			{
				//add entry
				
				//find unused index
				ushort lIndex 				= (ushort)(mLastIndex + 1);
				
				lEntry 						= FindEntry(lIndex);
				// An ID that is already taken stops the add, logs an error and returns null, and
				// mLastIndex is left unchanged.
				if (lEntry != null)
				{
					Debug.LogError("ERROR: Last index is invalid!!");
					return null;
				}
				
				mLastIndex 					= lIndex;
				
				lEntry 						= new WiiBundleEntry(inBundleName, lIndex);
				if (lEntry != null)
				{
					//add to array
					int lLen 				= mEntryList.Length;
					// The array grows by exactly one slot each time, copying all existing entries.
					Array.Resize(ref mEntryList, lLen + 1);
					
					mEntryList[lLen]		= lEntry;
				}
				else
				{
					Debug.LogError("ERROR: Entry creation failed!!");
				}
			}
			return lEntry;
		}
		return null;
    }

	//search for a bundle entry by name
    public WiiBundleEntry FindEntry(string inBundleName)
    {
		for (int i=0; i<mEntryList.Length; i++)
		{
			if (mEntryList[i] != null)
			{
				// Exact, case-sensitive match, and the first matching slot wins; null slots are
				// skipped.
				if (mEntryList[i].Name == inBundleName)
				{
					return mEntryList[i];
				}
			}
		}
		return null;
    }

	//search for a bundle entry by index
    public WiiBundleEntry FindEntry(ushort inIndex)
    {
		for (int i=0; i<mEntryList.Length; i++)
		{
			if (mEntryList[i] != null)
			{
				if (mEntryList[i].Index == inIndex)
				{
					return mEntryList[i];
				}
			}
		}
		return null;
    }

    //search for a bundle entry by the last element of the given path
    public WiiBundleEntry FindEntryFromPath(string inBundlePath)
    {
		// Split always returns at least one element, so the last segment is what follows the final
		// slash. For "data/levels/forest" the lookup is "forest", and a path ending in a slash
		// looks up an empty name.
		string [] lBundles 			= inBundlePath.Split('/');
		if (lBundles.Length > 0)
		{
			return FindEntry(lBundles[lBundles.Length - 1]);
		}
		return null;
    }
	
    //look to see if any bundle name exists in the given path    
    public ushort FindIndexFromPath(string inBundlePath)
    {
		//look to see if any bundle name exists in the given path
		for (int i=0; i<mEntryList.Length; i++)
		{
			if (mEntryList[i] != null)
			{
				// Matches when the name occurs anywhere in the path, not only as a whole segment,
				// so when several names occur, array order decides which ID comes back. Returns 0
				// when nothing matches.
				if (inBundlePath.Contains(mEntryList[i].Name))
				{
					return mEntryList[i].Index;
				}
			}
		}
		return 0;
    }
}

[Serializable]
public class WiiBundleEntry
{
    /// <summary>
    /// A plain name-to-ID pair; both fields are serialized by BinaryFormatter.
    /// </summary>
    String mName;
    ushort mIndex;
    
    public WiiBundleEntry(string inName, ushort inIndex)
    {
        mName = inName;
        mIndex = inIndex;
	}
	
    public string Name        {set { mName = value; }
							   get { return mName;  }}
    public ushort Index       {set { mIndex = value; }
							   get { return mIndex;  }}
}

//used for binary deserialization
class WiiBundleDataBinder : System.Runtime.Serialization.SerializationBinder 
{
    /// <summary>
    /// Resolves types by name alone and ignores the assembly name, so data written by a different
    /// assembly still maps onto these three types.
    /// </summary>
    public override Type BindToType(string inAssemblyName, string inTypeName) 
	{
        if (inTypeName == "WiiBundleData")
            return typeof(WiiBundleData);
        
        if (inTypeName == "WiiBundleEntry")
            return typeof(WiiBundleEntry);
		
        if (inTypeName == "WiiBundleEntry[]")
            return typeof(WiiBundleEntry[]);
        
        return null; 
    }
}
