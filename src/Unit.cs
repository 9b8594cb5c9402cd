using UnityEngine;
using System.Collections.Generic;
using GAF.Core;

/// <summary>
/// Anything that stands on a tile: the player, an enemy, a loose shield or a projectile. Holds the
/// state the behaviours share and the references to the unit's other parts.
/// </summary>
public class Unit : MonoBehaviour {

	public enum UnitType { player, shield, bomb, enemyMelee, enemyArcher, enemyBomb, enemyRam, enemyHook, enemyFlying, enemyBlocker, enemyMimic }
	// Up is y - 1 on this grid.
	public enum MoveDir { up, down, left, right }
	public enum DeathType { lava, spikes }
	public enum AbilityType { meele, ranged, push, hook, bomb, teleport, shield }

	public UnitType unitType;
	public int ID;
	public int x;
	public int y;

	public tk2dSprite sprite;
	public GAFMovieClip SWF;
	public AnimationController animationController;
	public MoveUnit moveUnit;
	public StunUnit stunUnit;
	public PushUnit pushUnit;
	public HookUnit hookUnit;

	// A mimic's abilities; the first is the one it uses next.
	public List<AbilityType> abilityTypes = new List<AbilityType>();

	public bool isEnemy;
	public bool canThink;
	public bool isBusy;
	public bool isStunned;
	public bool canBeStunned = true;
	public bool canFly;
	public bool isFlying;
	public bool canBlock;
	public bool canThrowBomb;
	public bool hasShield;
	public bool isDashing;
	public bool isObstacle;

	// The reply channel of PushUnit.CoCheckIfUnitIsPushable.
	public bool waitingFoResponse;
	public bool canBePushed;

	/// <summary>
	/// Faces the sprite and the animation clip "left" or "right"; the art faces left.
	/// </summary>
	public void Turn(string dir){
		bool right = dir == "right";
		sprite.FlipX = right;
		if (SWF){
			SWF.transform.localScale = new Vector3(right ? -1 : 1, 1, 1);
		}
	}
}
