using UnityEngine;

/// <summary>
/// An on-screen joystick. While a touch that began in touchArea lasts, position is the touch's
/// offset from where it began over radius, clamped to length 1; it is zero when released.
/// </summary>
public class MobileJoystick : MonoBehaviour
{
	public Rect touchArea = new Rect(0f, 0f, 512f, 384f);
	public float radius = 100f;
	[HideInInspector]
	public Vector2 position;
	private bool isTracking;
	private Vector2 touchOrigin;

	private void Update()
	{
		if (Input.touches.Length == 0)
		{
			this.ResetInputAxes();
			return;
		}
		Touch touch = Input.touches[0];
		if (touch.phase == TouchPhase.Began && this.touchArea.Contains(touch.position))
		{
			this.isTracking = true;
			this.touchOrigin = touch.position;
		}
		if (!this.isTracking)
		{
			return;
		}
		if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
		{
			this.ResetInputAxes();
			return;
		}
		this.position = Vector2.ClampMagnitude((touch.position - this.touchOrigin) / this.radius, 1f);
	}

	public void ResetInputAxes()
	{
		this.isTracking = false;
		this.position = Vector2.zero;
	}
}
