using UnityEngine;

/// <summary>
/// The state of the on-screen buttons: dash, shield, chain meter and the selected action.
/// </summary>
public class UIController : MonoBehaviour {

	public bool dashButtonShown;
	public bool shieldShown;
	public int chainMeterShown;
	public GameController.ActiveAction activeButton;

	public void ToggleDashButton(bool shown){
		dashButtonShown = shown;
	}

	public void UpdateButtonUI(){
		shieldShown = GameController.Instance.player.hasShield;
		chainMeterShown = GameController.Instance.chainMeter;
	}

	public void ToggleActiveButton(){
		activeButton = GameController.Instance.activeAction;
	}
}
