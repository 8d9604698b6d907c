/*
 * Tilts this object toward a target read each frame from the mouse, the Horizontal/Vertical axes
 * or the calibrated accelerometer, as chosen by inputMode. Each source is turned into screen pixel
 * coordinates, normalized to -1..1 around the screen centre, smoothed, and applied as rotations
 * about X and Z on top of the rotation captured in OnEnable.
 */
using UnityEngine;

public class LabyrinthInputManager : MonoBehaviour
{
	[HideInInspector]
	public int inputMode = 0; // Mouse
	
	// Maximum angles
	public Vector2 degrees = new Vector2(5f, 3f);
	
	// Input range
	public float range = 1f;
	
	// Private variables
	private Transform mTrans;
	private Quaternion mStart;
	private Vector2 mRot = Vector2.zero;
	
	// Gyroscope calibration
	private Matrix4x4 calibrationMatrix = Matrix4x4.identity;

	// Use this for initialization
	void OnEnable ()
	{
		mTrans = transform;
		mStart = mTrans.localRotation;
		mRot = Vector2.zero;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// While the game is paused, the tilt stays frozen.
		if (Time.timeScale == 0f)
		{
			return;
		}
		
		Vector3 v;
		
		float halfWidth = Screen.width * 0.5f;
        float halfHeight = Screen.height * 0.5f;
		
		switch (inputMode)
		{
			// Mouse
			case 0:
				v = Input.mousePosition;
				break;
			case 1:
				v = new Vector3((Input.GetAxis("Horizontal") + 1f) * halfWidth, (Input.GetAxis("Vertical") + 1f) * halfHeight, 0f);
				break;
			case 2:
				Vector3 accelerometerAdjustedForScreen = calibrationMatrix.MultiplyVector(Input.acceleration);
				
				// Scaling by 1.5 before clamping makes an axis reach full tilt at about two thirds
				// of gravity.
				v = new Vector3((Mathf.Clamp(accelerometerAdjustedForScreen.x * 1.5f, -1, 1) + 1f) * halfWidth, (Mathf.Clamp(accelerometerAdjustedForScreen.y * 1.5f, -1, 1) + 1f) * halfHeight, 0f);
				break;
			default:
				v = Input.mousePosition;
				break;
		}
		
		// Prevent division by 0 below
		if (range < 0.1f)
		{
			range = 0.1f;
		}
		
		// With a range of 0.5, a mouse at three quarters of the width gives 0.25W/0.5W/0.5 = 1,
		// which is full tilt.
		float x = Mathf.Clamp((v.x - halfWidth) / halfWidth / range, -1f, 1f);
		float y = Mathf.Clamp((v.y - halfHeight) / halfHeight / range, -1f, 1f);
		
		mRot = Vector2.Lerp(mRot, new Vector2(x, y), Time.deltaTime * 5f);
		
		mTrans.localRotation = mStart * Quaternion.Euler(-mRot.y * degrees.y, 0f,  mRot.x * degrees.x);
	}
	
	public void Recenter ()
	{
		Vector3 accelerometer = Input.acceleration;
		
		Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), accelerometer);
		
		Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1f, 1f, 1f));
		
		// The inverse maps the current reading back onto (0,0,-1), which makes the device's
		// present pose the neutral one.
		calibrationMatrix = matrix.inverse;
	}
}
