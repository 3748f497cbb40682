/*
 * Keeps the avatar in the avatar creator lively: once started, every _MinDelay to _MaxDelay
 * seconds one of _Idles plays for _IdleLength seconds, then _Idle again.
 */
using System.Collections;
using UnityEngine;

public class CoIdleManager : MonoBehaviour
{
	public string _Idle = "Idle";
	public string[] _Idles = new string[0];
	public float _MinDelay = 4.0f;
	public float _MaxDelay = 8.0f;
	public float _IdleLength = 3.0f;

	public void StartIdles()
	{
		StartCoroutine("PlayIdles");
	}

	IEnumerator PlayIdles()
	{
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(_MinDelay, _MaxDelay));
			if (_Idles.Length > 0)
			{
				AvAvatarCreator.PlayAnimation(_Idles[Random.Range(0, _Idles.Length)]);
				yield return new WaitForSeconds(_IdleLength);
				AvAvatarCreator.PlayAnimation(_Idle);
			}
		}
	}
}
