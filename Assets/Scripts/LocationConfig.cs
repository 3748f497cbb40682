/*
 * Applies per-level placement and scene lighting when the scene starts. Start takes the first
 * entry in _Settings whose name matches the loaded level and moves either the object named
 * PfGameInstance or this object to that entry's position, rotation and scale. It then sets ambient
 * light and fog and broadcasts ResetSpline to this object and its children. The list is seeded
 * with one entry per name in DrillData.pDrillLevels, and UpdateLevelList appends entries for names
 * added later. If no entry matches, nothing is changed.
 */
using UnityEngine;

public class LocationConfig : MonoBehaviour
{
    public SettingsList _Settings = new SettingsList();

    private void Start()
    {
        Settings level = null;

        // The first match wins, so a later entry with the same level name is ignored.
        foreach (Settings setting in this._Settings._Items)
        {
            if (Application.loadedLevelName == setting._LevelName)
            {
                level = setting;
                break;
            }
        }

        if (level != null)
        {
            if (level._ApplyToGameInstance)
            {
                GameObject instance = GameObject.Find("PfGameInstance");

                if (instance != null)
                {
                    instance.transform.position = level._Position;
                    instance.transform.eulerAngles = level._Rotation;

                    // A zero scale means leave the current scale, and the default is one.
                    if (level._Scale != Vector3.zero)
                        instance.transform.localScale = level._Scale;
                }
                else
                {
                    // The placement is dropped, but ambient light, fog and the broadcast below
                    // still run.
                    Debug.LogError("ERROR: GAME INSTANCE NOT FOUND, SETTINGS NOT APPLIED!!");
                }
            }
            else
            {
                transform.position = level._Position;
                transform.eulerAngles = level._Rotation;

                if (level._Scale != Vector3.zero)
                    transform.localScale = level._Scale;
            }

            // Lighting is applied whichever object was moved.
            RenderSettings.ambientLight = level._AmbientLight;

            if (level._Fog)
            {
                RenderSettings.fog = true;
                RenderSettings.fogColor = level._FogColor;
                RenderSettings.fogDensity = level._FogDensity;
            }
            else
            {
                // Fog is switched off explicitly, so an entry without fog overrides the scene's
                // own fog setting.
                RenderSettings.fog = false;
            }

            // Sent after the move so receivers see the new transform, and DontRequireReceiver
            // avoids an error when no component handles ResetSpline.
            this.BroadcastMessage("ResetSpline", null, SendMessageOptions.DontRequireReceiver);
        }
    }

    [System.Serializable]
    public class Settings
    {
        internal Settings(string inLevelName)
        {
            this._LevelName = inLevelName;
        }

        public string _LevelName = "";
        public Vector3 _Position = Vector3.zero;
        public Vector3 _Rotation = Vector3.zero;
        /// <summary>
        /// Defaults to one so a new entry keeps natural size, and zero is treated as unset.
        /// </summary>
        public Vector3 _Scale = Vector3.one;
        public bool _ApplyToGameInstance = false;
        public Color _AmbientLight = Color.grey;
        public bool _Fog = false;
        public Color _FogColor = Color.grey;
        public float _FogDensity = 0.1f;
    }

    [System.Serializable]
    public class SettingsList
    {
        internal SettingsList()
        {
            // Makes one entry per current level name, in the same order.
            string[] Names = DrillData.pDrillLevels;

            _Items = new Settings[Names.Length];

            for (int i = 0; i < _Items.Length; ++i)
            {
                _Items[i] = new Settings(Names[i]);
            }
        }

        /// <summary>
        /// Appends entries for names not yet present, starting at the old length. For example, with
        /// 3 entries and 5 names of which 2 are new, the array grows to 5 and the new names fill
        /// slots 3 and 4.
        /// </summary>
        public void UpdateLevelList()
        {
            int i      = _Items.Length;
            string[] Names = DrillData.pDrillLevels;

            if (_Items.Length < Names.Length)
            {
                // The resize pads with null slots, which the loop below fills in.
                System.Array.Resize<Settings>(ref this._Items, Names.Length);
            }

            foreach (string name in Names)
            {
                bool present = false;

                foreach (Settings setting in _Items)
                {
                    if (setting == null)
                    {
                        // A null slot marks the start of the unfilled tail, so no stored entries
                        // follow it.
                        break;
                    }

                    if (name == setting._LevelName)
                    {
                        present = true;
                        break;
                    }
                }

                if (!present)
                {
                    // Grows one slot at a time once the pre-sized tail is used up.
                    if (i >= _Items.Length)
                    {
                        System.Array.Resize<Settings>(ref this._Items, i + 1);
                    }

                    _Items[ i ] = new Settings(name);
                    i++;
                    Debug.Log("Level " + name + " added to location.");
                }
            }
        }

        public Settings[] _Items;
    }
}
