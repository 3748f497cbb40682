/*
 * Serializable record pairing a trigger name with a time value; SnTriggerList holds these in an
 * array.
 */
using System;

[Serializable]
public class SnTrigger
{
    public string _Name;
    public float _Time;
}
