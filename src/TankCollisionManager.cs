/*
 * Sits on a tank collider and routes its contacts to TankManager. A target, hit directly or
 * through its bullseye child, is marked and reported once; other non-wheel hits are reported as
 * collisions, and triggers pass straight through.
 */
using UnityEngine;

public class TankCollisionManager : MonoBehaviour
{
	public TankManager manager;
	
	public void OnCollisionEnter(Collision collision)
	{
		Collider otherCollider = collision.collider;

		if(otherCollider.name == "Tank Target")
		{
			// The tag acts as a once-only flag: an untagged target becomes "Marked Tank Target",
			// so later contacts with it are ignored.
			if(otherCollider.transform.tag == "Untagged")
			{
				// Only hits faster than 0.25 relative speed count; a 0.2 nudge does not.
				if(collision.relativeVelocity.magnitude > 0.25f)
				{
					otherCollider.transform.tag = "Marked Tank Target";
					
					manager.DidRunOverTarget(otherCollider.gameObject, collision.contacts[0].point);
				}
			}
		}
		else if(otherCollider.name == "Tank Target Bullseyes")
		{
			// The bullseye's parent carries the tag and is the object reported.
			if(otherCollider.transform.parent.tag == "Untagged")
			{
				if(collision.relativeVelocity.magnitude > 0.25f)
				{
					otherCollider.transform.parent.tag = "Marked Tank Target";
					
					manager.DidRunOverTarget(otherCollider.transform.parent.gameObject, collision.contacts[0].point);
				}
			}
		}
		else
		{
			// A collision is reported only if some contact pair involves no collider whose name
			// contains "Wheel".
			bool collisionWithoutWheelsInvolved = false;
			
			foreach(ContactPoint contactPoint in collision.contacts)
			{
				if(!contactPoint.thisCollider.name.Contains("Wheel") && !contactPoint.otherCollider.name.Contains("Wheel"))
				{
					collisionWithoutWheelsInvolved = true;
					
					break;
				}
			}
			
			if(collisionWithoutWheelsInvolved)
			{
				manager.DidCollide();
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		manager.OnTriggerEnter(other);
	}
}
