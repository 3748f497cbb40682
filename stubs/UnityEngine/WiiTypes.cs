// Stand-in for the engine's Wii layer types that UnityEngine/ uses and does not declare (not the real engine):
// plain values that the host sets through EngineHost and the scripts read through WiiInput.
namespace UnityEngine
{
	public enum WiiButton
	{
		A, B, ONE, TWO, PLUS, MINUS, HOME, TOP, BOTTOM, LEFT, RIGHT, NUNCHUK_BUTTON_C, NUNCHUK_BUTTON_Z
	}

	// the device found on a channel (a remote alone, with a Nunchuk, a classic controller, a balance board)
	public enum WiiDevType
	{
		CORE, NUNCHUK, CLASSIC_CONTROLLER, MOTION_PLUS, BALANCE, UNKNOWN, INVALID, FAILURE, NONE = 253
	}

	public enum WiiErrorStatus
	{
		NO_ERROR, NODEVICE_ERR, COMM_FAILED, INTERNAL_ERR, UNKNOWN_DEVICE
	}

	public enum WiiDataFormat { }
	public enum SensorBarPosition { }

	public struct WiiNunchuk
	{
		public Vector2 stick;
		public Vector3 acceleration;
		// how much the acceleration changed since the frame before
		public float accelerationSpeed;

		public float accelerationValue { get { return acceleration.magnitude; } }
	}

	public struct WiiRemote
	{
		internal int mButtons, mPrevButtons;
		public WiiErrorStatus error;
		public WiiDevType deviceType;
		public WiiDataFormat dataFormat;
		public Vector3 acceleration;
		// how much the acceleration changed since the frame before
		public float accelerationSpeed;
		// pointer position on the screen, -1..1
		public Vector2 position, positionDiff;
		public float positionSpeed;
		public Vector2 horizon, horizonDiff;
		public float horizonSpeed;
		public float distance, distanceDiff, distanceSpeed;
		public Vector2 verticalOrientation;
		public WiiNunchuk nunchuk;

		public float accelerationMagnitude { get { return acceleration.magnitude; } }
		public bool GetButton(WiiButton button) { return (mButtons & (1 << (int)button)) != 0; }
		public bool GetButtonDown(WiiButton button) { return GetButton(button) && (mPrevButtons & (1 << (int)button)) == 0; }
		public bool GetButtonUp(WiiButton button) { return !GetButton(button) && (mPrevButtons & (1 << (int)button)) != 0; }
	}

	public struct WiiBalanceBoard
	{
		// the board's sensors in the order the board reports them
		public const int TOP_RIGHT = 0, BOTTOM_RIGHT = 1, TOP_LEFT = 2, BOTTOM_LEFT = 3;
		internal double[] mWeights;
		public WiiErrorStatus error;
		// the total weight on the board
		public double tgcWeight;

		public double GetWeight(int sensor) { return mWeights == null ? 0.0 : mWeights[sensor]; }
		public double GetWeight(uint sensor) { return GetWeight((int)sensor); }
	}

	public struct WiiPadInfo
	{
		public WiiErrorStatus asyncResult;
		public int batteryLevel;
		public bool lowBattery;
		public bool soundBufferNearEmpty;
	}
}
