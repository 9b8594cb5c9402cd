using UnityEngine;

/// <summary>
/// A wall with spikes on some of its sides; a unit driven into a spiked side dies.
/// </summary>
public class SpikeWall : MonoBehaviour {

	public bool hasSpikesTop;
	public bool hasSpikesBottom;
	public bool hasSpikesLeft;
	public bool hasSpikesRight;
}
