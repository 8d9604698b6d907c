// Stand-in for the Unity engine's physics, not simulated: nothing falls, moves or collides by
// itself. Colliders are boxes aligned with the world axes around their transforms; rays and
// spheres test them; bodies keep their velocities; the host delivers contacts and triggers.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public bool isTrigger;
		public bool enabled = true;

		public new Rigidbody rigidbody
		{
			get
			{
				for (Transform current = this.transform; current != null; current = current.parent)
				{
					Rigidbody body = current.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get { return new Bounds(this.transform.position + this.center, Vector3.Scale(this.size, this.transform.lossyScale)); }
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			Bounds box = this.bounds;
			// A ray that starts inside the box hits it at distance 0 in this stub, while Unity's
			// raycasts do not report a collider the ray begins inside.
			float near = 0f;
			float far = distance;
			int hitAxis = -1;
			float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] min = { box.min.x, box.min.y, box.min.z };
			float[] max = { box.max.x, box.max.y, box.max.z };
			for (int axis = 0; axis < 3; axis++)
			{
				if (Mathf.Abs(direction[axis]) < 1e-8f)
				{
					if (origin[axis] < min[axis] || origin[axis] > max[axis])
					{
						return false;
					}
					continue;
				}
				float t1 = (min[axis] - origin[axis]) / direction[axis];
				float t2 = (max[axis] - origin[axis]) / direction[axis];
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > near)
				{
					near = t1;
					hitAxis = axis;
				}
				far = Mathf.Min(far, t2);
				if (near > far)
				{
					return false;
				}
			}
			Vector3 point = ray.GetPoint(near);
			Vector3 normal = Vector3.zero;
			if (hitAxis == 0) normal.x = -Mathf.Sign(ray.direction.x);
			if (hitAxis == 1) normal.y = -Mathf.Sign(ray.direction.y);
			if (hitAxis == 2) normal.z = -Mathf.Sign(ray.direction.z);
			Vector3 extent = box.size;
			hitInfo.point = point;
			hitInfo.normal = normal;
			hitInfo.distance = near;
			hitInfo.collider = this;
			hitInfo.textureCoord = new Vector2(
				extent.x > 0f ? Mathf.Clamp01((point.x - box.min.x) / extent.x) : 0f,
				extent.y > 0f ? Mathf.Clamp01((point.y - box.min.y) / extent.y) : 0f);
			return true;
		}
	}

	public class WheelCollider : Collider
	{
		public float motorTorque;
		public float brakeTorque;

		public float rpm
		{
			// Always 0 in this stub, while Unity reports the wheel's simulated rotation speed.
			get { return 0f; }
		}

		public bool isGrounded
		{
			// Always true in this stub, while Unity reports whether the wheel touches the ground.
			get { return true; }
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;

		public void AddForce(Vector3 force)
		{
			// Mass is ignored here, as if it were 1, while Unity divides the force by the body's
			// mass.
			this.velocity += force * Time.fixedDeltaTime;
		}

		public void AddRelativeForce(Vector3 force)
		{
			this.AddForce(this.transform.rotation * force);
		}

		public void AddTorque(Vector3 torque)
		{
			this.angularVelocity += torque * Time.fixedDeltaTime;
		}

		public void AddRelativeTorque(Vector3 torque)
		{
			this.AddTorque(this.transform.rotation * torque);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 away = this.transform.position - (explosionPosition - Vector3.up * upwardsModifier);
			float distance = Vector3.Distance(this.transform.position, explosionPosition);
			if (distance > explosionRadius)
			{
				return;
			}
			this.AddForce(away.normalized * explosionForce * (1f - distance / explosionRadius));
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Vector2 textureCoord;

		public Transform transform
		{
			get { return this.collider.transform; }
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;

		public GameObject gameObject
		{
			get { return this.collider.gameObject; }
		}

		public Transform transform
		{
			get { return this.collider.transform; }
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		private static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (Collider collider in Object.FindObjectsOfType(typeof(Collider)))
			{
				if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0)
				{
					yield return collider;
				}
			}
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider collider in Colliders(layerMask))
			{
				RaycastHit hit;
				if (collider.Raycast(ray, out hit, distance) && (!found || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider collider in Colliders(DefaultRaycastLayers))
			{
				Bounds box = collider.bounds;
				Vector3 nearest = new Vector3(
					Mathf.Clamp(position.x, box.min.x, box.max.x),
					Mathf.Clamp(position.y, box.min.y, box.max.y),
					Mathf.Clamp(position.z, box.min.z, box.max.z));
				if (Vector3.Distance(nearest, position) <= radius)
				{
					found.Add(collider);
				}
			}
			return found.ToArray();
		}
	}
}
