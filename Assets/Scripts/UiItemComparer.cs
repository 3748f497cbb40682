using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UiItemComparer : IComparer<UiItem>
{
    //high Priority renders top, so we need to return '-1'
    public int Compare(UiItem x, UiItem y)
    {
        if (x.GetPriority() == y.GetPriority())
            return 0;

        if (x.GetPriority() > y.GetPriority())
            return -1;

        return 1;
    }
}
