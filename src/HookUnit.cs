/*
 * On OnDespawned, removes this component and its unit reference from the reused object.
 */
using UnityEngine;

public class HookUnit : MonoBehaviour {

	public Unit unit;

	void OnDespawned(){
		Destroy (gameObject.GetComponent<HookUnit> ());
	}
}
