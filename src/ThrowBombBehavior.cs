/*
 * On OnDespawned, removes this component so the reused object comes back without it.
 */
using UnityEngine;

public class ThrowBombBehavior : MonoBehaviour {

	void OnDespawned(){
		Destroy (gameObject.GetComponent<ThrowBombBehavior> ());
	}
}
