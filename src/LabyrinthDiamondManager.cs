using UnityEngine;

public class LabyrinthDiamondManager : MonoBehaviour
{
	// Update is called once per frame
	void Update()
	{
		// Spins 100 degrees per second about the vertical axis, whatever the frame rate.
		transform.Rotate(Vector3.up * Time.deltaTime * 100);
	}
}
