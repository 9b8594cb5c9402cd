/*
 * On OnDespawned, removes this component so the reused object comes back without it.
 */
using UnityEngine;

public class TeleportBehavior : MonoBehaviour {

	void OnDespawned(){
		Destroy (gameObject.GetComponent<TeleportBehavior> ());
	}
}
