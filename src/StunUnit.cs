/*
 * Applies or removes a stun on a given unit and does nothing when the unit's canBeStunned is
 * false. Stunning a unit that is not already stunned shakes via GameController, spawns a stun
 * particle at the unit's position and grounds units that can fly. For the player it also drops the
 * chain meter and resets the active action and its button. Animations switch to stun, or back to
 * idle, for the player type and for units whose SWF is set.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class StunUnit : MonoBehaviour {

	void OnDespawned(){
		Destroy (gameObject.GetComponent<StunUnit> ());
	}
	/// <summary>
	/// All the work runs before the single yield, so the coroutine ends one frame after it starts.
	/// Unstunning has no already-stunned check and restores isFlying only where canFly is true.
	/// </summary>
	public IEnumerator CoToggleStun(Unit unitToStun,bool stunned){
		
		if (unitToStun.canBeStunned == true){
			if (stunned == true){
				if (unitToStun.isStunned == false){
					
					GameController.Instance.Shake(8f, 0.2f);
					
					AudioController.Play("stunImpact");
					SortingLayerExposed stunParticle = PoolManager.Pools["Pool"].Spawn("stunParticle").GetComponent<SortingLayerExposed>();
					stunParticle.transform.parent = GameController.Instance.unitAnchor.transform;
					stunParticle.transform.localPosition = unitToStun.transform.localPosition;
					stunParticle.order = GameController.Instance.layerManager.GetNextHighestSortingLayer() +25;
					stunParticle.UpdateOrder(0);
					
					unitToStun.isStunned = true;
					if (unitToStun.canFly == true){
						unitToStun.isFlying = false;
					}
					
					
					if (unitToStun.unitType == Unit.UnitType.player){
						GameController.Instance.RemoveChainMeter(true);
						
						GameController.Instance.activeAction= GameController.ActiveAction.idle;
						GameController.Instance.uiController.ToggleActiveButton();
						StartCoroutine(unitToStun.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.stun, 99));
						
					}
					if (unitToStun.SWF != null){
						StartCoroutine(unitToStun.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.stun,99));
					}
					
				}
			} else {
				
				unitToStun.isStunned = false;
				if (unitToStun.canFly == true){
					unitToStun.isFlying = true;
				}
				if (unitToStun.unitType == Unit.UnitType.player){
					StartCoroutine(unitToStun.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle, 99));
				}
				if (unitToStun.SWF != null){
					StartCoroutine(unitToStun.animationController.CoChangeEnemyAnimation (AnimationController.EnemyAnimation.idle, 99));
				}
				
			}
		}
		yield return null;
	}

}
