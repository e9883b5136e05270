// Replaces PathologicalGames' PoolManager: pools register by name and keep despawned instances.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName;
		public List<Transform> despawned;

		void Awake()
		{
			PoolManager.Pools[poolName] = this;
		}

		/// <summary>
		/// Deactivates the instance and keeps it for reuse.
		/// </summary>
		public void Despawn(Transform instance)
		{
			instance.gameObject.SetActive(false);
			despawned.Add(instance);
		}
	}
}
