using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the unit's animation sequences on its GAF clip and shows a mimic's next ability.
/// </summary>
public class AnimationController : MonoBehaviour {

	public enum PlayerAnimation { idle, shield, stun }
	public enum EnemyAnimation { idle, attack, stun }

	public tk2dSprite mimicAbilityIcon;

	Unit unit;

	void Awake(){
		unit = GetComponent<Unit> ();
	}

	void OnDespawned(){
		Destroy (gameObject.GetComponent<AnimationController> ());
	}

	public IEnumerator CoChangePlayerAnimation(PlayerAnimation animation, int frame){
		unit.SWF.PlaySequence(animation.ToString(), frame);
		yield break;
	}

	public IEnumerator CoChangeEnemyAnimation(EnemyAnimation animation, int frame){
		unit.SWF.PlaySequence(animation.ToString(), frame);
		yield break;
	}

	/// <summary>
	/// Adds the icon above a mimic that shows the ability it uses next.
	/// </summary>
	public void SetupMimicAbility(){
		mimicAbilityIcon = new GameObject("mimicAbility").AddComponent<tk2dSprite>();
		mimicAbilityIcon.transform.parent = transform;
		mimicAbilityIcon.transform.localPosition = new Vector3(0, 60, 0);
	}

	public void UpdateMimicAbility(Unit.AbilityType abilityType){
		mimicAbilityIcon.SetSprite(abilityType.ToString());
	}
}
