/*
 * Component that only exposes a public StepRoutine array, _RoutineList.
 */
using UnityEngine;

using static Aerobics;

public class UtDataInfo : MonoBehaviour 
{	
	#region public members

	public StepRoutine[] _RoutineList;

	#endregion
}
