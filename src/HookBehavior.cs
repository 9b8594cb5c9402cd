/*
 * On OnDespawned, removes this component so the reused object comes back without it.
 */
using UnityEngine;

public class HookBehavior : MonoBehaviour {

	void OnDespawned(){
		Destroy (gameObject.GetComponent<HookBehavior> ());
	}
}
