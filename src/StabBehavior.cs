/*
 * Gives an enemy a one-tile melee attack on the player. GetUnitsNextTo collects the units on the
 * four orthogonal neighbours, and CheckIfCanStabPlayer tests whether the player is among them.
 * Attack starts CoAttack, which faces the player, plays animation and sound timed by unit type,
 * removes one health and clears unit.isBusy.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using System.Collections.Generic;

public class StabBehavior : MonoBehaviour {

	Unit unit;
	GameController gc;

	void Awake(){
		unit = GetComponent<Unit> ();
		gc = GameController.Instance.GetComponent<GameController>();
	}

	void OnDespawned(){
		Destroy (gameObject.GetComponent<StabBehavior> ());
	}
	
	/// <summary>
	/// Checks right, left, up and down in that order. A neighbour counts only if it is in bounds,
	/// of type normal and holds a unit, so units on other tile types are skipped. Returns an empty
	/// list when none qualify.
	/// </summary>
	List<Unit> GetUnitsNextTo(){
		
		List <Unit> validUnits = new List<Unit>();
		
		// Right
		if (unit.x + 1 < gc.gridWidth && gc.grid[unit.x + 1, unit.y].type == Tile.Type.normal && gc.grid[unit.x + 1, unit.y].unit != null ){
			validUnits.Add(gc.grid[unit.x + 1, unit.y].unit);
		} 
		
		
		// Left 
		if (unit.x - 1 >= 0 && gc.grid[unit.x - 1, unit.y].type == Tile.Type.normal && gc.grid[unit.x - 1, unit.y].unit != null){
			validUnits.Add(gc.grid[unit.x - 1, unit.y].unit);
		}
		
		// Up
		if (unit.y - 1 >= 0 && gc.grid[unit.x, unit.y - 1].type == Tile.Type.normal && gc.grid[unit.x, unit.y - 1].unit != null){
			validUnits.Add(gc.grid[unit.x, unit.y - 1].unit);
		} 
		
		// Down
		if (unit.y + 1 < gc.gridHeight && gc.grid[unit.x, unit.y + 1].type == Tile.Type.normal && gc.grid[unit.x, unit.y + 1].unit != null){
			validUnits.Add(gc.grid[unit.x, unit.y + 1].unit);
		}
		
		return validUnits;
	}
	public bool CheckIfCanStabPlayer(){
		bool canAttack = false;
		foreach (Unit unitToCheck in GetUnitsNextTo()){
			if (unitToCheck == gc.player){
				canAttack = true;
			}
		}
		return canAttack;
	}
	public void Attack(){
		StartCoroutine(CoAttack());
	}
	
	/// <summary>
	/// Timing depends on unitType. A blocker waits 0.2 s, plays the sound, waits 0.11 s, hits, then
	/// waits 0.31 s before going idle. Melee and mimic wait 0.2 s and 0.3 s around the sound; after
	/// the hit, melee waits 0.6 s before idle, while mimic gets no idle call here.
	/// </summary>
	IEnumerator CoAttack(){
		
		foreach(Unit unitToCheck in GetUnitsNextTo()){
			if (unitToCheck == gc.player){
				
				if (gc.player.x > unit.x){
					unit.Turn ("right");
				} else if (gc.player.x < unit.x){
					unit.Turn("left");
				}
				
				if (unit.unitType == Unit.UnitType.enemyBlocker){
				StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack, 99));
				
					yield return new WaitForSeconds (0.2f);
					AudioController.Play("flyingMove");
					yield return new WaitForSeconds (0.11f);
					
					
				}
				
				if (unit.unitType == Unit.UnitType.enemyMelee || unit.unitType == Unit.UnitType.enemyMimic){
				StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack, 99));
				
					yield return new WaitForSeconds (0.2f);
					AudioController.Play("flyingMove");
					yield return new WaitForSeconds (0.3f);
				}
				
				gc.player.GetComponent<Player>().RemoveHealth(1,unit);
				
				if (unit.unitType == Unit.UnitType.enemyBlocker){
					yield return new WaitForSeconds (0.31f);
					StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
				}
				
				if (unit.unitType == Unit.UnitType.enemyMelee){
					yield return new WaitForSeconds (0.6f);
					StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
				}
				
				unit.isBusy = false;
			}
		}
		
		
	}
}
