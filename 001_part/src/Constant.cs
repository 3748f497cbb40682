/*
 * Shared static vector and rectangle fields, which hold default values until something assigns
 * them.
 */
using UnityEngine;

public class Constant {
	public static Rect RectZero;
	public static Vector3 Vector3One;
	public static Vector2 Vector2One;
}
