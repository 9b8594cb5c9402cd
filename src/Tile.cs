using UnityEngine;

/// <summary>
/// One square of the grid and the unit standing on it.
/// </summary>
public class Tile : MonoBehaviour {

	// floor and normal are the names other scripts give the same walkable tile.
	public enum Type { free, wall, lava, floor = free, normal = free }
	public enum SelectionType { empty, push, arrow }

	public Type type;
	public int x;
	public int y;
	public Unit unit;
	public bool isSpikeWall;
	public tk2dSprite sprite;
	public bool isHighlighted;
	public SelectionType selectionType;

	/// <summary>
	/// Marks the tile as part of a shown path (push for a charge, arrow for a shot) or clears it.
	/// </summary>
	public void ToggleSelectionSprite(bool selected, bool animate = false, SelectionType selection = SelectionType.empty){
		isHighlighted = selected;
		selectionType = selection;
	}
}
