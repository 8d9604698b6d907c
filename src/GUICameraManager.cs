using UnityEngine;

/// <summary>
/// The GUI camera draws the 2D panels above the scene. It also turns off the 3D UI seen through
/// the main camera (the book's pages and the settings desks) while the camera moves, and shows
/// the floating score texts.
/// </summary>
public class GUICameraManager : MonoBehaviour
{
	public static GUICameraManager instance;
	public GameObject textOverlayPrefab;
	public float textOverlayDuration = 1.5f;
	[HideInInspector]
	public bool mainCameraUIEnabled = true;

	private void Awake()
	{
		GUICameraManager.instance = this;
	}

	public void DisableMainCameraUI()
	{
		this.mainCameraUIEnabled = false;
	}

	public void EnableMainCameraUI()
	{
		this.mainCameraUIEnabled = true;
	}

	/// <summary>
	/// Shows the text where the main camera sees the world position, with the points signed
	/// ("+1000", "-100") or no points line for 0, and removes it after textOverlayDuration.
	/// </summary>
	public void InstantiateTextOverlay(Vector3 worldPosition, string text, int points)
	{
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
		GameObject overlay = Object.Instantiate(this.textOverlayPrefab, new Vector3(screenPosition.x, screenPosition.y, 0f), Quaternion.identity) as GameObject;
		overlay.transform.parent = this.transform;
		overlay.SetActive(true);
		SpriteText[] texts = overlay.GetComponentsInChildren<SpriteText>(true);
		texts[0].Text = text;
		texts[1].gameObject.SetActive(points != 0);
		if (points != 0)
		{
			texts[1].Text = (points > 0 ? "+" : "") + points.ToString();
		}
		Object.Destroy(overlay, this.textOverlayDuration);
	}
}
