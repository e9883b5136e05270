/*
 * Walks a passenger along a spline and, on arrival, either seats it in the bus or returns it to a
 * pool. GoToBus and ExitBus start the same animation and movement. exit_bus, set from outside,
 * decides which end point LateUpdate checks: path_points[4] when boarding, path_points[3] when
 * leaving.
 */
using UnityEngine;

public class Pasager : MonoBehaviour 
{
	// 1 - boy
	// 2 - girl
	// 3 - baba
	
	public int tip_pasager;
	
	public bool exit_bus = false;
	
	Vehicle veh;
	
	public Transform[] path_points;
	
	public SWS.splineMove path_follow;
	
	public Animation anim;
	
	public string anim_name = "Michael";
	
	public void GoToBus(Vehicle v)
	{
		veh = v;
		
		anim.CrossFade(anim_name);
		path_follow.StartMove();
	}
	
	public void ExitBus()
	{
		
		anim.CrossFade(anim_name);
		path_follow.StartMove();
	}
	
	void LateUpdate()
	{
		if (exit_bus == false)
		{
			// Within 0.25 units of the end, the passenger type is credited to the vehicle given to
			// GoToBus, and the object is disabled.
			if(Vector3.Distance(path_points[4].position, path_follow.transform.position) < 0.25f)
			{
				veh.AddPassengerSitDown(tip_pasager);

				// ANIM STOP
				anim.Stop();
				this.gameObject.SetActive(false);
			}
		}
		else
		{
			if(Vector3.Distance(path_points[3].position, path_follow.transform.position) < 0.25f)
			{
				// ANIM STOP
				anim.Stop();
				PathologicalGames.PoolManager.Pools["exitpass"].Despawn(this.transform);
			}
		}
	}
}
