using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's bus: speed in km/h from its rigidbody, steer from the wheel, and the passengers
/// seated on board.
/// </summary>
public class Vehicle : MonoBehaviour 
{
	public float vehicleSpeed;
	public float steer;
	
	// 1 - boy, 2 - girl, 3 - baba
	public List<int> passengers;
	
	void Update()
	{
		vehicleSpeed = rigidbody.velocity.magnitude * 3.6f;
	}
	
	public void AddPassengerSitDown(int tip)
	{
		passengers.Add(tip);
	}
}
