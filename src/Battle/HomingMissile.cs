using UnityEngine;

namespace Battle
{
	/// <summary>
	/// The spark that flies from a coop roulette to the coop gauge. With moveOnTime it reaches
	/// the target in time seconds; otherwise it steers toward it (damping) at drivespeed. Near
	/// the target (retargetRadius) it splits once into amountToSplit smaller sparks, then shrinks
	/// away (dimSpeed); with autoDestroy it is removed after timeAutoDestroy seconds at most.
	/// </summary>
	public class HomingMissile : MonoBehaviour
	{
		public Transform target;
		public bool hasSplit;
		public bool splitMissile = true;
		public int amountToSplit = 5;
		public float damping = 10f;
		public bool moveOnTime;
		public float time = 0.8f;
		public float retargetRadius = 1f;
		public float drivespeed = 5f;
		public bool autoDestroy = true;
		public float timeAutoDestroy = 2f;
		public float dimSpeed = 0.5f;

		float elapsed;
		Vector3 start;
		bool arrived;

		void Start()
		{
			start = transform.position;
			if (autoDestroy)
			{
				Destroy(gameObject, timeAutoDestroy);
			}
		}

		void Update()
		{
			float dt = Time.deltaTime;
			elapsed += dt;
			if (arrived)
			{
				transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, dimSpeed * dt);
				if (transform.localScale == Vector3.zero)
				{
					Destroy(gameObject);
				}
				return;
			}
			if (target == null)
			{
				arrived = true;
				return;
			}
			Vector3 goal = target.position;
			if (moveOnTime)
			{
				float t = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
				transform.position = Vector3.Lerp(start, goal, t);
			}
			else
			{
				Vector3 dir = goal - transform.position;
				if (dir != Vector3.zero)
				{
					Quaternion look = Quaternion.LookRotation(dir);
					transform.rotation = Quaternion.Slerp(transform.rotation, look, Mathf.Clamp01(damping * dt));
				}
				transform.position = Vector3.MoveTowards(transform.position, goal, drivespeed * dt);
			}
			if (Vector3.Distance(transform.position, goal) <= retargetRadius)
			{
				if (splitMissile && !hasSplit)
				{
					Split();
				}
				if (Vector3.Distance(transform.position, goal) <= 0.01f || moveOnTime && elapsed >= time)
				{
					arrived = true;
				}
			}
		}

		/// <summary>
		/// Smaller sparks from here to the same target, each a little off the straight line.
		/// </summary>
		void Split()
		{
			hasSplit = true;
			for (int i = 0; i < amountToSplit; i++)
			{
				GameObject child = Instantiate(gameObject, transform.position + (Vector3)(Random.insideUnitCircle * retargetRadius), transform.rotation);
				child.transform.localScale = transform.localScale * 0.5f;
				HomingMissile missile = child.GetComponent<HomingMissile>();
				missile.target = target;
				missile.hasSplit = true;
				missile.moveOnTime = moveOnTime;
				missile.time = time * 0.5f;
			}
		}
	}
}
