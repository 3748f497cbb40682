/*
 * Serializable wrapper around an SnTrigger array that tolerates a null array: length reads zero,
 * enumeration yields nothing.
 */
using System;
using System.Collections;

[Serializable]
public class SnTriggerList
{
    public SnTrigger[] _TriggerData;

    public SnTriggerList() { }
    /// <summary>
    /// Slots start null, so pLength is inSize while every index still returns null.
    /// </summary>
    public SnTriggerList(int inSize) { _TriggerData = new SnTrigger[inSize]; }
    public SnTriggerList(SnTrigger[] inArray) { _TriggerData = inArray; }

    public int pLength { get { return _TriggerData == null ? 0 : _TriggerData.Length; } }
    /// <summary>
    /// Only null is guarded; an out-of-range index still throws IndexOutOfRangeException.
    /// </summary>
    public SnTrigger this[int inIdx] { get { return _TriggerData == null ? null : _TriggerData[inIdx]; } set { if (_TriggerData != null) _TriggerData[inIdx] = value; } }

    public IEnumerator GetEnumerator() { return _TriggerData == null ? new SnTrigger[0].GetEnumerator() : _TriggerData.GetEnumerator(); }
}
