using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class LevelController : MonoBehaviour {

	/// <summary>
	/// Puts the exit on a free tile with no unit; daily mode picks it with the seeded generator.
	/// </summary>
	public IEnumerator CoSpawnExit(){
		GameController gc = GameController.Instance;
		List<Tile> freeTiles = new List<Tile>();
		foreach (Tile tile in gc.grid){
			if (tile.type == Tile.Type.free && tile.unit == null){
				freeTiles.Add(tile);
			}
		}
		int index = Random.Range(0, freeTiles.Count);
		if (ObscuredPrefs.GetString("gameMode") == "daily"){
			index = gc.seededRand.Next(0, freeTiles.Count);
		}
		gc.spawnController.exit = freeTiles[index];
		yield break;
	}
}
