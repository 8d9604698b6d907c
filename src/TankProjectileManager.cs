/*
 * Moves a projectile each LateUpdate along a path that pitches steadily downward, with a separate
 * trail transform moved the same way. Before moving, it raycasts only the distance it would cover
 * this frame. On a hit it destroys itself, pushes nearby rigidbodies, spawns an explosion and
 * reports targets to manager. Each target is reported only once: its tag changes from "Untagged"
 * to "Marked Tank Target", so a tagged target is skipped afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
public class TankProjectileManager : MonoBehaviour
{
	public GameObject projectileExplosionPrefab;
	[HideInInspector]
	public TankManager manager;
	[HideInInspector]
	public Transform trail;
	public float projectileSpeed = 1f;
	public float downwardSpeed = 1f;
	public float explosionPower = 0.05f;
	public float explosionRadius = 0.1f;
	public Vector2 bullseyesCenter = new Vector2(0.24707031f, 0.23144531f);
	public float bullseyesRadius = 0.21875f;
	private void LateUpdate()
	{
		// Rotates about local X by downwardSpeed degrees per second, bending the flight path down
		// over time.
		base.transform.Rotate(Time.deltaTime * this.downwardSpeed, 0f, 0f, Space.Self);
		float frameDistance = this.projectileSpeed * Time.deltaTime;
		this.trail.Rotate(Time.deltaTime * this.downwardSpeed, 0f, 0f, Space.Self);
		this.trail.Translate(Vector3.forward * frameDistance);
		RaycastHit raycastHit;
		// The ray covers exactly this frame's travel, and the projectile moves only when nothing
		// is hit, so it never passes through a surface.
		if (Physics.Raycast(base.transform.position, base.transform.TransformDirection(Vector3.forward), out raycastHit, frameDistance))
		{
			// Destroy is deferred to the end of the frame, so the rest of this method still runs.
			UnityEngine.Object.Destroy(base.gameObject);
			// The trail object is removed only if it has drawn nothing, that is, its bounds have
			// zero extents.
			if (this.trail.GetComponent<TrailRenderer>().bounds.extents == Vector3.zero)
			{
				UnityEngine.Object.Destroy(this.trail.gameObject);
			}
			List<Collider> splashTargets = new List<Collider>();
			foreach (Collider collider in Physics.OverlapSphere(raycastHit.point, this.explosionRadius))
			{
				if (collider.rigidbody)
				{
					collider.rigidbody.AddExplosionForce(this.explosionPower, raycastHit.point, this.explosionRadius, 3f);
				}
				// Splash targets leave out the collider hit directly and anything in the same
				// parent or child chain, so a direct hit is not also counted as splash.
				if ((collider.name == "Tank Target Bullseyes" || collider.name == "Tank Target") && !collider.transform.IsChildOf(raycastHit.collider.transform) && !raycastHit.collider.transform.IsChildOf(collider.transform) && collider != raycastHit.collider)
				{
					splashTargets.Add(collider);
				}
			}
			UnityEngine.Object.Instantiate(this.projectileExplosionPrefab, raycastHit.point, Quaternion.LookRotation(raycastHit.normal));
			foreach (Collider splashTarget in splashTargets)
			{
				if (splashTarget.name == "Tank Target Bullseyes")
				{
					// For a bullseye collider, the target is its parent, so the parent carries the
					// tag.
					if (splashTarget.transform.parent.tag == "Untagged")
					{
						splashTarget.transform.parent.tag = "Marked Tank Target";
						this.manager.DidHitTarget(splashTarget.transform.parent.gameObject, false, raycastHit.point);
					}
				}
				else if (splashTarget.name == "Tank Target" && splashTarget.transform.tag == "Untagged")
				{
					splashTarget.transform.tag = "Marked Tank Target";
					this.manager.DidHitTarget(splashTarget.gameObject, false, raycastHit.point);
				}
			}
			if (raycastHit.collider.name == "Tank Target Bullseyes")
			{
				if (raycastHit.collider.transform.parent.tag == "Untagged")
				{
					raycastHit.collider.transform.parent.tag = "Marked Tank Target";
					// Only a direct hit on a bullseye reports true; splash hits and direct hits on
					// the target body report false.
					this.manager.DidHitTarget(raycastHit.collider.transform.parent.gameObject, true, raycastHit.point);
				}
			}
			else if (raycastHit.collider.name == "Tank Target")
			{
				if (raycastHit.collider.transform.tag == "Untagged")
				{
					raycastHit.collider.transform.tag = "Marked Tank Target";
					this.manager.DidHitTarget(raycastHit.collider.gameObject, false, raycastHit.point);
				}
			}
			else if (splashTargets.Count == 0)
			{
				this.manager.DidHitNonTarget();
			}
		}
		else
		{
			base.transform.Translate(Vector3.forward * frameDistance);
		}
	}
}
