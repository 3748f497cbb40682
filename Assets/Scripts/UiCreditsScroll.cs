// The credits panel: while enabled it scrolls up from the bottom of the screen at _ScrollSpeed pixels a second and starts again once it has passed the top.
using UnityEngine;

public class UiCreditsScroll : UiInterface
{
	public float _ScrollSpeed = 30.0f;

	private void OnEnable()
	{
		SetPosition(_Pos.x, _ScreenVerRes);
	}

	public override void Update()
	{
		float y = _Pos.y - _ScrollSpeed * Time.deltaTime;
		SetPosition(_Pos.x, (y < -mRect.height) ? _ScreenVerRes : y);
		base.Update();
	}
}
