/*
 * Holds the player's health, starting at 3, and removes this component on OnDespawned.
 */
using UnityEngine;

public class Player : MonoBehaviour {

	public Unit unit;
	public int health = 3;

	void OnDespawned(){
		Destroy (gameObject.GetComponent<Player> ());
	}

	/// <summary>
	/// Subtracts with no bound, so health can reach zero or below, and a negative amount raises it.
	/// </summary>
	public void RemoveHealth(int amount, Unit attacker){
		health -= amount;
	}
}
