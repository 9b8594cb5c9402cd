using UnityEngine;
using System.Collections;

public class MoveUnit : MonoBehaviour {

	public Unit unit;

	GameController GC;

	void Awake(){
		GC = GameController.Instance;
	}

	void OnDespawned(){
		Destroy (gameObject.GetComponent<MoveUnit> ());
	}

	public static void Offset(Unit.MoveDir dir, out int dx, out int dy){
		dx = dir == Unit.MoveDir.left ? -1 : dir == Unit.MoveDir.right ? 1 : 0;
		dy = dir == Unit.MoveDir.up ? -1 : dir == Unit.MoveDir.down ? 1 : 0;
	}

	public void Move(Unit.MoveDir dir, int power, int startingPower){
		StartCoroutine(CoMove(dir, power, startingPower));
	}

	/// <summary>
	/// Walks up to power tiles in dir. The grid edge or a plain wall stops the unit, a spike wall
	/// whose spikes face it impales it, and lava kills it unless it flies. A unit on the next tile
	/// is pushed with the power left; the push then owns the rest, the busy flag included.
	/// </summary>
	public IEnumerator CoMove(Unit.MoveDir dir, int power, int startingPower){
		unit.isBusy = true;
		int dx, dy;
		Offset(dir, out dx, out dy);
		for (int i = 0; i < power; i++){
			int x = unit.x + dx;
			int y = unit.y + dy;
			if (x < 0 || y < 0 || x >= GC.gridWidth || y >= GC.gridHeight){
				break;
			}
			Tile next = GC.grid[x, y];
			if (next.unit != null){
				unit.StartCoroutine(unit.pushUnit.CoPushUnit(dir, unit, next.unit, power - i, startingPower));
				yield break;
			}
			if (next.type == Tile.Type.wall){
				if (next.isSpikeWall && SpikesFace(next.GetComponent<SpikeWall>(), dir)){
					GC.StartCoroutine(GC.CoKillUnit(unit, Unit.DeathType.spikes));
					yield break;
				}
				break;
			}
			// The grid changes before the tween, so a pusher that follows can take the old tile.
			GC.grid[unit.x, unit.y].unit = null;
			next.unit = unit;
			unit.x = x;
			unit.y = y;
			yield return GC.CoMoveTo(unit, x, y);
			if (next.type == Tile.Type.lava && !unit.isFlying){
				GC.StartCoroutine(GC.CoKillUnit(unit, Unit.DeathType.lava));
				yield break;
			}
		}
		unit.isBusy = false;
	}

	// Moving up meets the wall's bottom side, and so on.
	static bool SpikesFace(SpikeWall spikeWall, Unit.MoveDir dir){
		switch (dir){
			case Unit.MoveDir.up:
				return spikeWall.hasSpikesBottom;
			case Unit.MoveDir.down:
				return spikeWall.hasSpikesTop;
			case Unit.MoveDir.left:
				return spikeWall.hasSpikesRight;
			default:
				return spikeWall.hasSpikesLeft;
		}
	}
}
