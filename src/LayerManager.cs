using UnityEngine;

public class LayerManager : MonoBehaviour {

	/// <summary>
	/// One above the highest sorting order in use.
	/// </summary>
	public int GetNextHighestSortingLayer(){
		int highest = 0;
		foreach (Renderer renderer in FindObjectsOfType<Renderer>()){
			if (renderer.sortingOrder > highest){
				highest = renderer.sortingOrder;
			}
		}
		return highest + 1;
	}
}
