using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An enemy's turn: recover from a stun, attack with the first behaviour that can reach the
/// player, or take a step toward the player.
/// </summary>
public class AI : MonoBehaviour {

	Unit unit;
	GameController gc;

	void Awake(){
		unit = GetComponent<Unit> ();
		gc = GameController.Instance;
	}

	void OnDespawned(){
		Destroy (gameObject.GetComponent<AI> ());
	}

	/// <summary>
	/// The ability a mimic uses on its next turn.
	/// </summary>
	public Unit.AbilityType nextAbilityType {
		get { return unit.abilityTypes[0]; }
	}

	/// <summary>
	/// A stunned enemy only recovers. A mimic may use only its next ability (meele: stab, ranged:
	/// shoot, push: ram, others: a step), then takes its other ability as the next. Ends when the
	/// unit is no longer busy.
	/// </summary>
	public IEnumerator CoTakeTurn(){
		if (unit.isStunned){
			yield return unit.stunUnit.CoToggleStun(unit, false);
			yield break;
		}
		bool mimic = unit.unitType == Unit.UnitType.enemyMimic;
		StabBehavior stab = GetComponent<StabBehavior> ();
		ShootBehavior shoot = GetComponent<ShootBehavior> ();
		RamBehavior ram = GetComponent<RamBehavior> ();
		unit.isBusy = true;
		if (stab != null && (!mimic || nextAbilityType == Unit.AbilityType.meele) && stab.CheckIfCanStabPlayer()){
			stab.Attack();
		} else if (shoot != null && (!mimic || nextAbilityType == Unit.AbilityType.ranged) && shoot.CheckIfCanShootPlayer()){
			shoot.Attack();
		} else if (ram != null && (!mimic || nextAbilityType == Unit.AbilityType.push) && ram.CheckIfCanRamPlayer()){
			ram.Attack();
		} else {
			StartCoroutine(CoMoveTo(gc.player));
		}
		while (unit.isBusy){
			yield return null;
		}
		if (mimic){
			unit.abilityTypes.Add(unit.abilityTypes[0]);
			unit.abilityTypes.RemoveAt(0);
			if (nextAbilityType != Unit.AbilityType.shield){
				unit.animationController.UpdateMimicAbility(nextAbilityType);
			}
		}
	}

	/// <summary>
	/// One step toward the target onto a free tile with no unit, along the longer distance first;
	/// stays when neither step is open. Clears isBusy when done.
	/// </summary>
	public IEnumerator CoMoveTo(Unit target){
		List<Unit.MoveDir> steps = new List<Unit.MoveDir>();
		if (target.x != unit.x){
			steps.Add(target.x > unit.x ? Unit.MoveDir.right : Unit.MoveDir.left);
		}
		if (target.y != unit.y){
			steps.Insert(System.Math.Abs(target.y - unit.y) > System.Math.Abs(target.x - unit.x) ? 0 : steps.Count, target.y > unit.y ? Unit.MoveDir.down : Unit.MoveDir.up);
		}
		foreach (Unit.MoveDir dir in steps){
			int dx, dy;
			MoveUnit.Offset(dir, out dx, out dy);
			Tile tile = gc.grid[unit.x + dx, unit.y + dy];
			if (tile.type == Tile.Type.free && tile.unit == null){
				yield return unit.moveUnit.CoMove(dir, 1, 1);
				yield break;
			}
		}
		unit.isBusy = false;
	}
}
