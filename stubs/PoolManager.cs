// Stand-in for the PathologicalGames PoolManager asset: named pools that spawn instances of
// prefabs and take them back for reuse. A prefab is registered as a function that builds its
// GameObject (the stand-in for Instantiate). It is not the asset's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	public class SpawnPool : MonoBehaviour
	{
		public readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		readonly Dictionary<Transform, string> prefabOf = new Dictionary<Transform, string>();
		readonly List<Transform> spawned = new List<Transform>();
		readonly List<Transform> despawned = new List<Transform>();

		/// <summary>Reuses a despawned instance of the prefab, else builds a new one.</summary>
		public Transform Spawn(string prefabName)
		{
			var instance = despawned.Find(t => prefabOf[t] == prefabName);
			if (instance != null)
			{
				despawned.Remove(instance);
				instance.gameObject.SetActive(true);
			}
			else
			{
				instance = prefabs[prefabName]().transform;
				instance.name = prefabName;
				prefabOf[instance] = prefabName;
			}
			instance.parent = transform;
			spawned.Add(instance);
			return instance;
		}

		/// <summary>Sends OnDespawned to the instance's components, then deactivates it under parent.</summary>
		public void Despawn(Transform instance, Transform parent)
		{
			if (!spawned.Remove(instance))
			{
				return;
			}
			instance.gameObject.SendMessage("OnDespawned");
			instance.gameObject.SetActive(false);
			instance.parent = parent;
			despawned.Add(instance);
		}

		public bool IsSpawned(Transform instance)
		{
			return spawned.Contains(instance);
		}
	}
}
