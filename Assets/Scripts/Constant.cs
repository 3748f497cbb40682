/*
 * Shared static vector and rectangle values: a zero rectangle and vectors of ones.
 */
using UnityEngine;

public class Constant {
	public static Rect RectZero = new Rect(0, 0, 0, 0);
	public static Vector3 Vector3One = new Vector3(1, 1, 1);
	public static Vector2 Vector2One = new Vector2(1, 1);
}
