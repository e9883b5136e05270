// Replaces the SWS waypoint mover: walks its transform along the waypoints in straight lines.
using UnityEngine;

namespace SWS
{
	public class splineMove : MonoBehaviour
	{
		public Transform[] waypoints;
		public float speed = 5;
		int next = -1;

		public void StartMove()
		{
			next = 0;
		}

		/// <summary>
		/// Moves at most speed x deltaTime toward the next waypoint, standing on each in turn, and
		/// stops at the last.
		/// </summary>
		void Update()
		{
			if (next < 0 || next >= waypoints.Length)
			{
				return;
			}
			Vector3 target = waypoints[next].position;
			float step = speed * Time.deltaTime, distance = Vector3.Distance(transform.position, target);
			if (distance <= step)
			{
				transform.position = target;
				next++;
			}
			else
			{
				transform.position = Vector3.Lerp(transform.position, target, step / distance);
			}
		}
	}
}
