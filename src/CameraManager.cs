using UnityEngine;

/// <summary>
/// Makes the main camera follow a target during play: followDistance behind it and followHeight
/// above it, looking at it. FREE stays behind the target's heading; ORBIT lays that heading flat,
/// so the camera keeps level behind a tank. Without a target the animations place the camera.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public enum CameraMode
	{
		FREE,
		ORBIT
	}

	public Transform followTarget;
	public float followDistance = 1f;
	public float followHeight = 0.3f;
	public CameraMode followCameraMode;
	public float followDamping = 5f;

	private void LateUpdate()
	{
		if (this.followTarget == null)
		{
			return;
		}
		this.Place(Time.deltaTime * this.followDamping);
	}

	public void ForcePlacement()
	{
		if (this.followTarget == null)
		{
			return;
		}
		this.Place(1f);
	}

	private void Place(float blend)
	{
		Vector3 heading = this.followTarget.forward;
		if (this.followCameraMode == CameraMode.ORBIT)
		{
			heading.y = 0f;
			heading.Normalize();
		}
		Vector3 desiredPosition = this.followTarget.position - heading * this.followDistance + Vector3.up * this.followHeight;
		this.transform.position = Vector3.Lerp(this.transform.position, desiredPosition, blend);
		this.transform.rotation = Quaternion.LookRotation(this.followTarget.position - this.transform.position);
	}
}
