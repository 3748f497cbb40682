/*
 * Debug window that shows the last picture from the scene's picture camera and can take a new one
 * of the avatar. A single instance is kept in mInstance. Show creates it on first use and
 * positions the window, and Hide only clears _Visible. The window can also be toggled when every
 * hold key is down and the show key is pressed. OnWindowGUI measures the drawn content during
 * repaint so the window height follows it.
 */
using UnityEngine;

public class AvCreatorStatus : MonoBehaviour
{
	public int _WindowID = 13132;
	public Rect _WindowRect = new Rect(540.0f, 300.0f, 250.0f, 180.0f);
	
	public bool _Visible = false;
	public string[] _HoldKeys = null;
	public string _ShowKey = "";
	
	AvPictureCamera mPictureCamera = null;
	/// <summary>
	/// Content height from the last repaint; OnGUI forces the window rect back to it after each
	/// GUI.Window call.
	/// </summary>
	float mWindowHeight = 0;
	
	static GameObject mInstance = null;
	
	public static void Show()
	{
		Show(Vector2.zero);
	}
	
	public static void Show(Vector2 inPosition)
	{
		AvCreatorStatus avs = null;
		if (mInstance == null)
		{
			mInstance = new GameObject();
			mInstance.name = "AvCreatorStatus";
			avs = (AvCreatorStatus)mInstance.AddComponent(typeof(AvCreatorStatus));
		}
		else
		{
			avs = (AvCreatorStatus)mInstance.GetComponent(typeof(AvCreatorStatus));
		}	
		
		if (avs != null)
		{
			avs._Visible = true;
			avs._WindowRect.x = inPosition.x;
			avs._WindowRect.y = inPosition.y;
		}
	}
	
	public static void Hide()
	{
		if (mInstance != null)
		{
			AvCreatorStatus avs = (AvCreatorStatus)mInstance.GetComponent(typeof(AvCreatorStatus));
		
			if (avs != null)
			{
				avs._Visible = false;
			}
		}		
	}
	
	void Awake()
	{
		mInstance = this.gameObject;
		mWindowHeight = _WindowRect.height;
		
		GameObject pictureCamera = GameObject.Find("PfPictureCamera");
		if (pictureCamera != null)
		{
			mPictureCamera = (AvPictureCamera)pictureCamera.GetComponent(typeof(AvPictureCamera));
		}
	}

	void Update()
	{
		// detect hold keys:
		if (_HoldKeys != null)
		{
			// Any hold key not held ends the check for this frame, so the show key toggles only
			// while all hold keys are down; a null list needs no hold.
			foreach (string key in _HoldKeys)
			{
				if (Input.GetKey(key) == false)
				{
					return;
				}
			}
		}
		
		if (_ShowKey != "" && Input.GetKeyDown(_ShowKey))
		{
			_Visible = !_Visible;
		}
	}
	
	// GUI FUNCTIONS 
	void OnGUI()
	{
		GUI.skin = null;
		if (_Visible == true)
		{
			_WindowRect = GUI.Window(_WindowID, _WindowRect, new GUI.WindowFunction(OnWindowGUI), "Avatar Creator Status");
			_WindowRect.height = mWindowHeight;
		}
	}
	
	void OnWindowGUI(int inWindowID)
	{
		float ox = 5.0f;
		float oy = 20.0f;
		float ith = 20.0f;
		float y = oy;
		
		string msg = "";
		Rect r;
		
		if (mPictureCamera != null)
		{
			if (mPictureCamera.pPictTexture != null)
			{
				r = new Rect(10, y, mPictureCamera.pPictTexture.width, mPictureCamera.pPictTexture.height);
				GUI.DrawTexture(r, mPictureCamera.pPictTexture);
				// Later rows start below the picture; a message row appears only when there is no
				// picture to draw.
				y = oy + mPictureCamera.pPictTexture.height;
			}
			else
			{
				msg = "PICT TEXTURE NOT READY";
			}
		}
		else
		{
			msg = "UNINITIALIZED";
		}
		
		if (msg != "")
		{
			r = new Rect(ox, y, _WindowRect.width, ith);
			GUI.Label(r, msg);
			y += ith;
		}
		
		
		// buttons:
		
		Rect er = new Rect(2, 2, 42, 15);
		if (GUI.Button(er, "close"))
		{
			_Visible = false;
		}
		
		Rect sr = new Rect(46, 2, 60, 15);
		if (GUI.Button(sr, "take pict") && mPictureCamera != null)
		{
			mPictureCamera.OnTakePicture(AvAvatarCreator.mInstance);
		}
		
		// resize if necessary:
		if (Event.current.type == EventType.Repaint)
		{
			// Measured only on Repaint, giving the bottom of the last row plus a 5 pixel margin.
			mWindowHeight = y + 5.0f;
		}

		GUI.DragWindow();
	}
	
} // AvCreatorStatus
