/*
 * Decides whether a level change must pass through a reset screen, and supplies that screen's fade
 * time, image size, centred position and image pair. Outside the editor the check asks WiiPerf for
 * the largest free block in memory area 1, then area 2. A reset is needed if either block is below
 * its limit, and the level names passed in are not consulted. Each read of pResetTextureNames
 * picks a new random pair.
 */
using System;
using UnityEngine;

public class ProductConfig
{
   
    /// <summary>
    /// These limits are compared directly with the largest free block that WiiPerf reports for each
    /// area.
    /// </summary>
    const uint MEM1_RESET_LIMIT = 0x200000;
    const uint MEM2_RESET_LIMIT = 0x500000;
    
    public static int pResetFadeTime
    {   
        get { return mResetFadeTime; }
    }

    public static Vector2 pResetTextureSize
    {
        get { return mResetTextureSize; }
    }

    public static Vector2 pResetTexturePosition
    {
        get 
        { 
            // Centres the image on screen: a 640 by 480 screen and a 256 by 128 image give (192,
            // 176); Screen.width/2 is integer division.
            Vector2 resetTextPos = new Vector2(Screen.width/2 - mResetTextureSize.x/2.0f, Screen.height/2 - mResetTextureSize.y/2.0f); 
            return resetTextPos;
        }
    }

    public static string[] pResetTextureNames
    {
        get { return GetResetTextures(); }
    } 

    public static bool DoesLevelChangeRequireReset(string inCurrentLevel, string inNextLevel)
    {
        bool needsReset = false;

        // In the editor the result is always false, so a reset is never requested there.
        if (UnityEngine.Application.isEditor == false)
        {
            uint freeSizeOfMEM1 = WiiPerf.GetLargestFreeBlock(1);
            if (freeSizeOfMEM1 < MEM1_RESET_LIMIT)
                needsReset = true;
            else
            {
                // Area 2 is checked only when area 1 has enough room, because one shortage already
                // decides the result.
                uint freeSizeOfMEM2 = WiiPerf.GetLargestFreeBlock(2);
                if (freeSizeOfMEM2 < MEM2_RESET_LIMIT)
                    needsReset = true;
            }
        }
        return needsReset;
    }

    public static int GetAdditiveLevelCount(string inLevel)
    {
        return 0;
    }
    
    static string[] GetResetTextures()
    {
        string[] textureNames = {"images/" + "PunkBounce003" + ".tpl",
                                 "images/" + "PunkBounce004" + ".tpl",
                                 "images/" + "PunkBounce005" + ".tpl",
                                 "images/" + "PunkBounce009" + ".tpl",
                                 "images/" + "PunkBounce010" + ".tpl",};
        // The integer Range excludes its upper bound, so the first pick is 0 to 4 and the second
        // is the next name, wrapping so 4 pairs with 0.
        int firstIndex = UnityEngine.Random.Range(0, textureNames.Length);
        int secondIndex = firstIndex + 1;

        if (secondIndex >= textureNames.Length)
        {
            secondIndex = 0;
        }

        mTexturesUsed[0] = textureNames[firstIndex];
        mTexturesUsed[1] = textureNames[secondIndex];

        return mTexturesUsed;
    }

    static int mResetFadeTime;
    static Vector2 mResetTextureSize;
    static string[] mTexturesUsed = new string[2];
}
