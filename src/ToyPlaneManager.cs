/*
 * Forwards this object's trigger and collision events unchanged to PlaneManager's handlers.
 */
using UnityEngine;

public class ToyPlaneManager : MonoBehaviour
{
	public PlaneManager planeManager;

	void OnTriggerEnter(Collider other)
	{
		planeManager.OnTriggerEnter(other);
	}

	void OnCollisionEnter(Collision collision)
	{
		planeManager.OnCollisionEnter(collision);
	}
}
