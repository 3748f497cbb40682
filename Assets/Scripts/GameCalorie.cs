/*
 * Totals calories for the current drill. _EventCalories holds an amount per event, indexed in the
 * same order as the GameInstance's event names. UpdateCalorieCounter adds one entry's amount per
 * completed event, and pDrillCalories reports the rounded sum until ResetCalories zeroes it.
 * OnEnable seeds an empty table from the GameInstance on the same object.
 */
using System;
using UnityEngine;

/// <summary>
/// Lets OnEnable seed the table while editing in the editor, not only in play mode.
/// </summary>
[ExecuteInEditMode]
public class GameCalorie : MonoBehaviour 
{
    #region EXPOSED VARIABLES
    /************************************************************************************************************************/
    /*!
    @name EXPOSED VARIABLES
    */
    /**********************************************************************************************************************/
    [Serializable] public class EventCalories
    {
        public string _EventID;
        public float _Calories;
    }
    
    public EventCalories[] _EventCalories;

    #endregion // EXPOSED VARIABLES
    
    #region PRIVATE VARIABLES
    /************************************************************************************************************************/
    /*!
    @name PRIVATE VARIABLES
    */
    /**********************************************************************************************************************/
    private float mDrillCalories;
    #endregion // PRIVATE VARIABLES
    
    #region PUBLIC METHODS
    /************************************************************************************************************************/
    /*!
    @name PUBLIC METHODS
    */
    /**********************************************************************************************************************/
    public int pDrillCalories
    {
        get
        {
            // Mathf.RoundToInt rounds halves to the even integer, so 12.5 reports 12 and 13.5
            // reports 14.
            return Mathf.RoundToInt(mDrillCalories);
        }
    }
    #endregion
    
    #region UNITY METHODS
    /************************************************************************************************************************/
    /*!
    @name UNITY METHODS
    */
    /**********************************************************************************************************************/
    void Start () 
    {
    }

    void OnEnable()
    {
        // Only an existing but empty array is filled; a null array stays null, and a filled one is
        // kept so edited amounts survive.
        if (_EventCalories != null && _EventCalories.Length == 0)
        {
            FillList();
        }
    }
    #endregion

    #region INTERNAL METHODS
    /************************************************************************************************************************/
    /*!
    @name INTERNAL METHODS
    */
    /**********************************************************************************************************************/
    private void FillList()
    {
        string[] eventNames = null;
        int eventCount = 0;

        // Without a GameInstance on this object, or with null event names, the table stays empty.
        GameInstance instance = GetComponent(typeof(GameInstance)) as GameInstance;
        if (instance != null)
        {
            eventNames = instance.pEventNames;

            if (eventNames != null)
            {
                eventCount = eventNames.Length;
                // Row i gets event name i, so the event index passed to UpdateCalorieCounter
                // matches this array's index.
                _EventCalories = new EventCalories[eventCount];
                for (int i = 0; i < eventCount; ++i)
                {
                    _EventCalories[i] = new EventCalories();
                    _EventCalories[i]._EventID = eventNames[i];
                    // Amounts start at zero, so an event adds nothing until its amount is entered.
                    _EventCalories[i]._Calories = 0f;
                }
            }
        }
    }
    #endregion // INTERNAL METHODS

    #region PUBLIC METHODS
    /************************************************************************************************************************/
    /*!
    @name PUBLIC METHODS
    */
    /**********************************************************************************************************************/

    /*!
    @brief Update Calorie Counter

    @param eventId Event index
    */
    public void UpdateCalorieCounter(int eventId)
    {
        // Ids at or past the table's length are ignored; with 4 rows, id 4 adds nothing.
        if (_EventCalories != null && eventId < _EventCalories.Length)
        {
            // Each call adds again, so an event completed twice counts twice.
            mDrillCalories += _EventCalories[eventId]._Calories;
        }
    }

    /*!
    @brief Reset Calories
    */
    public void ResetCalories()
    {
        mDrillCalories = 0;
    }
    #endregion
}
