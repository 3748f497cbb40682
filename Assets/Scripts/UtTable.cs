// Table text format (UTF-8): a line "[tnName]" starts a table; its next line holds the tab-separated field names, "name" (string) or "name:type" (type int, float, bool, string or Vector3 written "x,y,z"; "[]" after the type = array, elements split by '|'); each following line is one record of tab-separated cells; blank lines and lines starting "//" are skipped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Holds rows as object arrays whose cells are already parsed to the header's types. Records are
/// read through Record cursors, and enumeration yields one cursor per row, in order.
/// </summary>
public class UtTable : IEnumerable
{
	public enum SpecialRecord
	{
		/// <summary>
		/// NONE (-1) equals the not-found result of FindRecord, and passing it as the start
		/// searches from row 0.
		/// </summary>
		NONE = -1,
	}

	// A cursor on one record of a table; ++ moves it to the next record.
	public class Record
	{
		private UtTable mTable;
		private int mIndex;

		public Record(UtTable inTable, int inIndex)
		{
			mTable = inTable;
			mIndex = inIndex;
		}

		public Record(Record inRecord)
		{
			mTable = inRecord.mTable;
			mIndex = inRecord.mIndex;
		}

		public UtTable pTable
		{
			get { return mTable; }
		}

		public object this[string inField]
		{
			get
			{
				int fld = mTable.GetFieldIndex(inField);
				// An unknown field or a cursor past either end gives null instead of throwing.
				// Cells missing from a short row are also null.
				return (fld == -1 || !Exists()) ? null : mTable.mRows[mIndex][fld];
			}
		}

		public bool Exists()
		{
			return mIndex >= 0 && mIndex < mTable.mRows.Count;
		}

		public int GetArraySize(int inField)
		{
			// Returns 0 for a negative field, a record that does not exist, or a cell that is not
			// an array, such as null.
			object[] a = (inField < 0 || !Exists()) ? null : mTable.mRows[mIndex][inField] as object[];
			return (a == null) ? 0 : a.Length;
		}

		public T GetArrayElementValue<T>(int inField, int inIndex)
		{
			// Nothing is checked here: an index out of range, or a T that differs from the parsed
			// type, throws.
			return (T)((object[])mTable.mRows[mIndex][inField])[inIndex];
		}

		public static Record operator ++(Record inRecord)
		{
			// Returns a new cursor instead of changing the old one, so copies taken earlier keep
			// their position.
			return new Record(inRecord.mTable, inRecord.mIndex + 1);
		}
	}

	private string[] mFields;
	private string[] mTypes;
	private List<object[]> mRows = new List<object[]>();

	public UtTable(string inHeader)
	{
		string[] cols = inHeader.Split('\t');
		mFields = new string[cols.Length];
		mTypes = new string[cols.Length];
		for (int i = 0; i < cols.Length; i++)
		{
			// For example, "speed:float[]" gives field "speed" with type "float[]"; a column
			// without a colon is a string.
			string[] nt = cols[i].Trim().Split(':');
			mFields[i] = nt[0];
			mTypes[i] = (nt.Length > 1) ? nt[1] : "string";
		}
	}

	public void AddRecord(string inLine)
	{
		string[] cells = inLine.Split('\t');
		object[] row = new object[mFields.Length];
		// Cells beyond the header are ignored, and missing ones stay null.
		for (int i = 0; i < row.Length && i < cells.Length; i++)
		{
			string cell = cells[i];
			if (mTypes[i].EndsWith("[]"))
			{
				string type = mTypes[i].Substring(0, mTypes[i].Length - 2);
				// An empty array cell yields a zero-length array, not one empty element, while
				// "a|b" yields two elements.
				string[] parts = (cell.Length == 0) ? new string[0] : cell.Split('|');
				object[] values = new object[parts.Length];
				for (int j = 0; j < parts.Length; j++)
					values[j] = ParseValue(type, parts[j]);
				row[i] = values;
			}
			else
				row[i] = ParseValue(mTypes[i], cell);
		}
		mRows.Add(row);
	}

	/// <summary>
	/// Unknown type names fall through and keep the raw text. Numbers use the invariant culture, so
	/// "1.5" reads the same in every locale, and text that does not parse throws.
	/// </summary>
	private static object ParseValue(string inType, string inText)
	{
		switch (inType)
		{
			case "int":
				return int.Parse(inText, CultureInfo.InvariantCulture);
			case "float":
				return float.Parse(inText, CultureInfo.InvariantCulture);
			case "bool":
				return bool.Parse(inText);
			case "Vector3":
				string[] v = inText.Split(',');
				// A cell "1,2.5,0" becomes (1, 2.5, 0); fewer than three parts throws.
				return new Vector3(float.Parse(v[0], CultureInfo.InvariantCulture),
					float.Parse(v[1], CultureInfo.InvariantCulture), float.Parse(v[2], CultureInfo.InvariantCulture));
		}
		return inText;
	}

	public int GetFieldIndex(string inField)
	{
		return Array.IndexOf(mFields, inField);
	}

	public int FindRecord<T>(int inStartRecord, int inField, T inValue)
	{
		if (inField < 0)
			return -1;
		// The search starts after inStartRecord, so passing the last match finds the next one.
		// Equals compares boxed values, so an int field is never matched by a float value.
		for (int i = inStartRecord + 1; i < mRows.Count; i++)
		{
			if (Equals(mRows[i][inField], inValue))
				return i;
		}
		return -1;
	}

	public Record GetRecord(int inIndex)
	{
		return new Record(this, inIndex);
	}

	public IEnumerator GetEnumerator()
	{
		for (int i = 0; i < mRows.Count; i++)
			yield return new Record(this, i);
	}
}
