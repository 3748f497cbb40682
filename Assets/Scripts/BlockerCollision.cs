/*
 * Declares a MonoBehaviour with no fields or callbacks of its own.
 */
using UnityEngine;

public class BlockerCollision : MonoBehaviour
{
}
