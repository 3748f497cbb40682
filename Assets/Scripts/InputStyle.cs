/*
 * Gives each controller input style its own bit, so several styles can be OR-ed into one value.
 */
using UnityEngine;
using System.Xml.Serialization;

public enum InputStyle
{
    NONE = 0x0,
    REMOTE = 0x1,
    NUNCHUK = 0x2,
    REMOTE_WITH_BALANCE_BOARD = 0x4,
    NUNCHUK_WITH_BALANCE_BOARD = 0x8
}
