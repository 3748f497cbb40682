/*
 * Keeps typed settings values by string key: in the editor they live in a shared in-memory
 * dictionary, and in a player build they are stored in PlayerPrefs. Every Persist type's
 * constructor registers its key in one comma-joined key list. That list is itself a PersistString,
 * so it follows the same editor/player split. The constructor writes its initial value only when
 * the key is newly registered, and ClearAll walks the same list. The string helpers are
 * independent: lenient numeric parsing that falls back to a default, greedy word wrapping, and
 * newline counting.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Specialized;

internal class UtDef
{
}

public class UtInvalid
{
	/// <summary>
	/// INDEX is -1, which lies outside any zero-based index range, and ID is uint.MaxValue.
	/// </summary>
	public const int INDEX = -1;
	public const uint ID = 0xFFFFFFFF;
}

public class UtPersistentTypes
{
	/// <summary>
	/// Static initialization calls AddKey with the reserved name, and AddKey returns false for it
	/// at once. So the constructor neither touches mKeyStore before it is assigned nor lists the
	/// key store inside itself.
	/// </summary>
	static PersistString		mKeyStore = new PersistString( "<<<KeyStore>>>" , "" );
	static ListDictionary		mEditorValues = null;
	/// <summary>
	/// Created lazily and only when running in the editor; in a player build this stays null, so
	/// callers must touch it only inside their Application.isEditor branches.
	/// </summary>
	internal static ListDictionary		pEditorValues
	{
		get
		{
			if( Application.isEditor && mEditorValues == null )
			{
				mEditorValues = new ListDictionary();
			}
			return mEditorValues;
		}
	}

	/// <summary>
	/// Returns true only when the key was not already listed. For example, with the store "a,b",
	/// AddKey("c") leaves "a,b,c" and returns true, and a second AddKey("c") returns false. Outside
	/// the editor the list persists between sessions, so a key registered earlier keeps its saved
	/// value rather than the constructor's default.
	/// </summary>
	public static bool AddKey( string inKey )
	{
		if( inKey != "<<<KeyStore>>>" )
		{
			string		keyStore = mKeyStore;
			// An empty store takes the key as-is so the list never starts with a comma.
			if( keyStore.Length == 0 )
			{
				mKeyStore.pValue = inKey;
				return true;
			}
			else if( HasKey( inKey ) == false )
			{
				mKeyStore.pValue = keyStore + "," + inKey;
				return true;
			}
		}
		return false;
	}

	public static bool HasKey( string inKey )
	{
		// Exact whole-entry matching; an empty store splits into a single empty entry.
		string[]		keyStores = mKeyStore.pValue.Split( new char[] { ',' } );
		foreach( string key in keyStores )
		{
			if( key == inKey )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// In a player build only the listed keys are deleted and the key list itself stays. HasKey
	/// still succeeds afterwards, so later constructors skip their initial writes and getters
	/// return the PlayerPrefs defaults. In the editor the whole dictionary is cleared, including
	/// the key list.
	/// </summary>
	public static void ClearAll()
	{
		if( Application.isEditor == false )
		{
			string[]		keyStores = mKeyStore.pValue.Split( new char[] { ',' } );
			foreach( string key in keyStores )
			{
				PlayerPrefs.DeleteKey( key );
			}
		}
		else
		{
			pEditorValues.Clear();
		}
	}
}

[System.Serializable]
public class PersistBool
{
	string		mKey = "";
	public PersistBool( string inKey )
	{
		mKey = inKey;
		// The initial write happens only on first registration, so constructing a second instance
		// with the same key never overwrites the current value.
		if( UtPersistentTypes.AddKey( mKey ) )
		{
			if( Application.isEditor )
			{
				UtPersistentTypes.pEditorValues[ mKey ] = false;
			}
			else
			{
				PlayerPrefs.SetInt( mKey , 0 );
			}
		}
	}
	public PersistBool( string inKey , bool inValue )
	{
		mKey = inKey;
		if( UtPersistentTypes.AddKey( mKey ) )
		{
			if( Application.isEditor )
			{
				UtPersistentTypes.pEditorValues[ mKey ] = inValue;
			}
			else
			{
				PlayerPrefs.SetInt( mKey , ( inValue == false ) ? 0 : 1 );
			}
		}
	}
	public string pKey
	{
		get { return mKey; }
	}
	public bool pValue
	{
		get
		{
			bool		result;
			if( Application.isEditor )
			{
				// A key missing from the editor dictionary reads as false, matching the
				// PlayerPrefs default of 0.
				result = ( UtPersistentTypes.pEditorValues.Contains( mKey ) && ( bool )UtPersistentTypes.pEditorValues[ mKey ] == true ) ? true : false;
			}
			else
			{
				// Any non-zero stored integer counts as true.
				result = ( PlayerPrefs.GetInt( mKey , 0 ) == 0 ) ? false : true;
			}
			return result;
		}
		set
		{
			if( Application.isEditor )
			{
				UtPersistentTypes.pEditorValues[ mKey ] = value;
			}
			else
			{
				PlayerPrefs.SetInt( mKey , ( value == false ) ? 0 : 1 );
			}
		}
	}
	public static implicit operator bool( PersistBool inPersistBool )
	{
		return inPersistBool.pValue;
	}
}

[System.Serializable]
public class PersistInt
{
	string		mKey = "";
	public PersistInt( string inKey )
	{
		mKey = inKey;
		if( UtPersistentTypes.AddKey( mKey ) )
		{
			if( Application.isEditor )
			{
				UtPersistentTypes.pEditorValues[ mKey ] = 0;
			}
			else
			{
				PlayerPrefs.SetInt( mKey , 0 );
			}
		}
	}
	public PersistInt( string inKey , int inValue )
	{
		mKey = inKey;
		if( UtPersistentTypes.AddKey( mKey ) )
		{
			if( Application.isEditor )
			{
				UtPersistentTypes.pEditorValues[ mKey ] = inValue;
			}
			else
			{
				PlayerPrefs.SetInt( mKey , inValue );
			}
		}
	}
	public string pKey
	{
		get { return mKey; }
	}
	public int pValue
	{
		get
		{
			int			result;
			if( Application.isEditor )
			{
				// The unboxing cast requires the stored object to be an int, which holds while
				// only PersistInt writes this key.
				result = ( UtPersistentTypes.pEditorValues.Contains( mKey ) ) ? ( int )UtPersistentTypes.pEditorValues[ mKey ] : 0;
			}
			else
			{
				result = PlayerPrefs.GetInt( mKey , 0 );
			}
			return result;
		}
		set
		{
			if( Application.isEditor )
			{
				UtPersistentTypes.pEditorValues[ mKey ] = value;
			}
			else
			{
				PlayerPrefs.SetInt( mKey , value );
			}
		}
	}
	public static implicit operator int( PersistInt inPersistInt )
	{
		return inPersistInt.pValue;
	}
}

[System.Serializable]
public class PersistFloat
{
	string		mKey = "";
	public PersistFloat( string inKey )
	{
		mKey = inKey;
		if( UtPersistentTypes.AddKey( mKey ) )
		{
			if( Application.isEditor )
			{
				UtPersistentTypes.pEditorValues[ mKey ] = 0.0f;
			}
			else
			{
				PlayerPrefs.SetFloat( mKey , 0.0f );
			}
		}
	}
	public PersistFloat( string inKey , float inValue )
	{
		mKey = inKey;
		if( UtPersistentTypes.AddKey( mKey ) )
		{
			if( Application.isEditor )
			{
				UtPersistentTypes.pEditorValues[ mKey ] = inValue;
			}
			else
			{
				PlayerPrefs.SetFloat( mKey , inValue );
			}
		}
	}
	public string pKey
	{
		get { return mKey; }
	}
	public float pValue
	{
		get
		{
			float		result;
			if( Application.isEditor )
			{
				// A missing key yields 0.0f; the cast requires a boxed float, so the same key must
				// not be shared with another Persist type.
				result = ( UtPersistentTypes.pEditorValues.Contains( mKey ) ) ? ( float )UtPersistentTypes.pEditorValues[ mKey ] : 0.0f;
			}
			else
			{
				result = PlayerPrefs.GetFloat( mKey , 0.0f );
			}
			return result;
		}
		set
		{
			if( Application.isEditor )
			{
				UtPersistentTypes.pEditorValues[ mKey ] = value;
			}
			else
			{
				PlayerPrefs.SetFloat( mKey , value );
			}
		}
	}
	public static implicit operator float( PersistFloat inPersistFloat )
	{
		return inPersistFloat.pValue;
	}
}

[System.Serializable]
public class PersistString
{
	private string mKey = "";
	public PersistString( string inKey )
	{
		mKey = inKey;
		if( UtPersistentTypes.AddKey( mKey ) )
		{
			if( Application.isEditor )
			{
				UtPersistentTypes.pEditorValues[ mKey ] = "";
			}
			else
			{
				PlayerPrefs.SetString( mKey , "" );
			}
		}
	}
	public PersistString( string inKey , string inValue )
	{
		mKey = inKey;
		if( UtPersistentTypes.AddKey( mKey ) )
		{
			if( Application.isEditor )
			{
				UtPersistentTypes.pEditorValues[ mKey ] = inValue;
			}
			else
			{
				PlayerPrefs.SetString( mKey , inValue );
			}
		}
	}
	public string pKey
	{
		get { return mKey; }
	}
	public string pValue
	{
		get
		{
			string	result;
			if( Application.isEditor )
			{
				// A missing key reads as the empty string in both the editor and player paths.
				result = ( UtPersistentTypes.pEditorValues.Contains( mKey ) ) ? ( string )UtPersistentTypes.pEditorValues[ mKey ] : "";
			}
			else
			{
				result = PlayerPrefs.GetString( mKey , "" );
			}
			return result;
		}
		set
		{
			if( Application.isEditor )
			{
				UtPersistentTypes.pEditorValues[ mKey ] = value;
			}
			else
			{
				PlayerPrefs.SetString( mKey , value );
			}
		}
	}
	public override string ToString()
	{
		return pValue;
	}
	public static implicit operator string( PersistString inPersistString )
	{
		return inPersistString.pValue;
	}
}

public class UtStringUtil
{
	/// <summary>
	/// Chooses a parser from TYPE. Types other than byte, int, uint, float, double and decimal
	/// return inDefault, and so does any parse exception (null, bad format, overflow). Parsing uses
	/// the current culture's separators, and the sign may trail, so "5-" gives -5. For integer
	/// types, AllowDecimalPoint accepts "12.0" as 12, but "12.5" throws and yields inDefault; byte
	/// "300" overflows and also yields inDefault.
	/// </summary>
	public static TYPE ParseForNumber<TYPE>( string inString , TYPE inDefault )
	{
		try
		{
			Type 		type = typeof( TYPE );
			if( type.Equals( typeof( byte ) ) )
			{
				return ( TYPE )( object )Byte.Parse( inString , System.Globalization.NumberStyles.AllowLeadingWhite |
															    System.Globalization.NumberStyles.AllowTrailingWhite |
															    System.Globalization.NumberStyles.AllowDecimalPoint |
															    System.Globalization.NumberStyles.AllowLeadingSign |
															    System.Globalization.NumberStyles.AllowTrailingSign |
															    System.Globalization.NumberStyles.AllowThousands );
			}
			else if( type.Equals( typeof( int ) ) )
			{
				return ( TYPE )( object )Int32.Parse( inString , System.Globalization.NumberStyles.AllowLeadingWhite |
															    System.Globalization.NumberStyles.AllowTrailingWhite |
															    System.Globalization.NumberStyles.AllowDecimalPoint |
															    System.Globalization.NumberStyles.AllowLeadingSign |
															    System.Globalization.NumberStyles.AllowTrailingSign |
															    System.Globalization.NumberStyles.AllowThousands );
			}
			else if( type.Equals( typeof( uint ) ) )
			{
				return ( TYPE )( object )UInt32.Parse( inString , System.Globalization.NumberStyles.AllowLeadingWhite |
															      System.Globalization.NumberStyles.AllowTrailingWhite |
															      System.Globalization.NumberStyles.AllowDecimalPoint |
															      System.Globalization.NumberStyles.AllowLeadingSign |
															      System.Globalization.NumberStyles.AllowTrailingSign |
															      System.Globalization.NumberStyles.AllowThousands );
			}
			else if( type.Equals( typeof( float ) ) )
			{
				return ( TYPE )( object )Single.Parse( inString , System.Globalization.NumberStyles.AllowLeadingWhite |
															      System.Globalization.NumberStyles.AllowTrailingWhite |
															      System.Globalization.NumberStyles.AllowDecimalPoint |
															      System.Globalization.NumberStyles.AllowLeadingSign |
															      System.Globalization.NumberStyles.AllowTrailingSign |
															      System.Globalization.NumberStyles.AllowThousands );
			}
			else if( type.Equals( typeof( double ) ) )
			{
				return ( TYPE )( object )Double.Parse( inString , System.Globalization.NumberStyles.AllowLeadingWhite |
															      System.Globalization.NumberStyles.AllowTrailingWhite |
															      System.Globalization.NumberStyles.AllowDecimalPoint |
															      System.Globalization.NumberStyles.AllowLeadingSign |
															      System.Globalization.NumberStyles.AllowTrailingSign |
															      System.Globalization.NumberStyles.AllowThousands );
			}
			else if( type.Equals( typeof( decimal ) ) )
			{
				return ( TYPE )( object )Decimal.Parse( inString , System.Globalization.NumberStyles.AllowLeadingWhite |
															       System.Globalization.NumberStyles.AllowTrailingWhite |
															       System.Globalization.NumberStyles.AllowDecimalPoint |
															       System.Globalization.NumberStyles.AllowLeadingSign |
															       System.Globalization.NumberStyles.AllowTrailingSign |
															       System.Globalization.NumberStyles.AllowThousands );
			}
			return inDefault;
		}
		catch( Exception )
		{
			return inDefault;
		}
	}

	public static string Wordwrap( string str , int lineLength )
	{
		// Short input is returned unchanged, without the trailing newline that wrapped output
		// gets.
		if ( str.Length <= lineLength )
			return str;
	
		ArrayList list = new ArrayList();
		int j;
		bool added;
		while ( true )
    	{
	    	if ( str.Length <= lineLength )
	    	{
	        	list.Add( str );
	        	break;
	    	}
	    	added = false;
	    	// Scans back from index lineLength, which is valid because str is longer than that, to
	    	// the last space that keeps the line at most lineLength characters. The space itself
	    	// is dropped. Tracing "hello world foo" with lineLength 8: the space at 5 gives
	    	// "hello", then "world foo" splits at 5 into "world", and "foo" is left.
	    	for ( j = lineLength ; j >= 0 ; --j )
	    	{
	       		if ( str.Substring( j,1 ) == " " )
	       		{
	           		list.Add( str.Substring( 0,j ) );
	           		str = str.Substring( j+1 );
	           		added = true;
	           		break;
	        	}
	    	}
			// With no space in range, the word is cut hard at lineLength characters.
			if ( added == false )
			{
	    		list.Add( str.Substring( 0,lineLength ) );
	    		str = str.Substring( lineLength );
			}
	    	
		}
		
		string cstr = "";
		for( j = 0 ; j < list.Count ; ++j )
		{
			string s = ( string )list[j];
			// Leading spaces left by runs of several spaces are trimmed, and every line, the last
			// included, gets "\n", so the example above becomes "hello\nworld\nfoo\n".
			s = s.TrimStart( new char[]{' '} );
			cstr += s + "\n";
		}
		return cstr;
    }

	/// <summary>
	/// Returns the number of '\n' plus one: "" gives 1, and Wordwrap's "a\nb\n" gives 3 because the
	/// trailing newline leaves an empty last part.
	/// </summary>
	public static int CountLines( string str )
	{
		string[] lines = str.Split( '\n' );
		return lines.Length;
	}
}
