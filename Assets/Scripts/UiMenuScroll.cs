/*
 * Adds no members of its own and behaves as UiInterface.
 */
using UnityEngine;

public class UiMenuScroll : UiInterface
{
}
