using UnityEngine;

/// <summary>
/// Gives every renderer of an effect one sorting order.
/// </summary>
public class SortingLayerExposed : MonoBehaviour {

	public int order;

	public void UpdateOrder(int offset){
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>()){
			renderer.sortingOrder = order + offset;
		}
	}
}
