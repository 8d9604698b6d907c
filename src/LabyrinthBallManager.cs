/*
 * Drives the labyrinth ball's sounds and physics, and reports its zone contacts to the
 * LabyrinthManager. The collision and trigger callbacks choose what happens by the name of the
 * object hit. FixedUpdate ties the main source's volume and pitch to the ball's speed, so its
 * rolling sound follows the ball's motion between touching the board and leaving it.
 */
using UnityEngine;

public class LabyrinthBallManager : MonoBehaviour
{
	public LabyrinthManager manager;
	public AudioSource alternateAudioSource;

	public AudioClip[] woodKnockAudioClips;

	public AudioClip collectAudioClip;

	public AudioClip checkpointAudioClip;

	public AudioClip fallAudioClip;

	// Play audio clip if the board has been hit
	void OnCollisionEnter(Collision collision)
	{
		if (collision.collider.name == "Plateau")
		{
			// Restart the rolling sound silent so that FixedUpdate can raise it; because the
			// volume was just zeroed, the knock below plays at 0.5.
			audio.volume = 0f;
			audio.pitch = 1f;
			
			audio.Play();
			
			alternateAudioSource.PlayOneShot(woodKnockAudioClips[Random.Range(0, woodKnockAudioClips.Length)],  0.5f+audio.volume);
		}
		
		if(collision.collider.transform.parent.name=="Walls" || collision.collider.name=="labyrinthcorkstopper")
		{
			alternateAudioSource.PlayOneShot(woodKnockAudioClips[Random.Range(0, woodKnockAudioClips.Length)],  0.5f+audio.volume);
		}
	}

	void OnCollisionExit(Collision collision)
	{
		if (collision.collider.name == "Plateau")
		{
			audio.volume = 0f;
			audio.pitch = 1f;

			audio.Stop();
		}
	}

	void FixedUpdate()
	{
		// Pushes against half of gravity's pull.
		rigidbody.AddForce(-Physics.gravity * 0.5f);
		
		// A speed of 0.05 gives volume 0.5 and pitch about 1.17, and 0.1 or more saturates at
		// volume 1 and pitch about 1.67.
		float volume = Mathf.Min(1f, rigidbody.velocity.magnitude * 10f);
		
		audio.volume = volume;
		audio.pitch = 0.666666f + volume;
	}

	void OnTriggerEnter(Collider other)
	{
		// Ball is on a fail zone
		if (other.name.Contains("Failzone"))
		{
			manager.BallDidFallInFailzone();
			
			alternateAudioSource.PlayOneShot(fallAudioClip, audio.volume);
		}
		// Ball is in the win zone
		else if (other.name == "Winzone")
		{
			manager.BallDidFallInWinzone();
			
			alternateAudioSource.PlayOneShot(fallAudioClip, audio.volume);
		}
		// Ball is on a diamond
		else if (other.name == "labyrinthdiamond")
		{
			manager.BallDidCollectDiamond(other.gameObject);
			
			alternateAudioSource.PlayOneShot(collectAudioClip, audio.volume);
		}
		// Ball is on a checkpoint
		else if (other.name.Contains("Checkpoint_"))
		{
			// A trigger named Checkpoint_3 gives index 3, and the chime plays only when the
			// manager accepts the pass.
			int checkpointIndex = int.Parse(other.name.Split('_')[1]);
			
			if (manager.BallDidPassCheckpoint(checkpointIndex, other.transform.position))
			{
				alternateAudioSource.PlayOneShot(checkpointAudioClip);
			}
		}
	}
}
