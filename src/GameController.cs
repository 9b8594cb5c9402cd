using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using DG.Tweening;

/// <summary>
/// Owns the board: builds the grid from the level text, has the level spawned, and runs the turns.
/// </summary>
public class GameController : MonoBehaviour {

	public static GameController Instance;

	public enum ActiveAction { idle }

	// Level text, one character a tile: . free, # wall, ~ lava, ^ v < > a spike wall with its spikes
	// on the top, bottom, left or right side. Row 0 is the top.
	public TextAsset level;
	public int seed;
	public int depth;
	public System.Random seededRand;

	public Transform tileAnchor;
	public Transform unitAnchor;
	public LayerManager layerManager;
	public UIController uiController;
	public LevelController levelController;
	public SpawnController spawnController;

	public Tile[,] grid;
	public int gridWidth;
	public int gridHeight;
	public float[] gridXPos;
	public float[] gridYPos;
	public float tileSize = 100;
	public float unitTileOffset = 20;

	public Unit player;
	public List<Unit> units = new List<Unit>();
	public ActiveAction activeAction;
	public int chainMeter;

	int lastID;
	Vector3 boardPosition;

	void Awake(){
		Instance = this;
	}

	void Start(){
		seededRand = new System.Random(seed);
		boardPosition = transform.localPosition;

		string[] rows = level.text.Replace("\r", "").Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		gridHeight = rows.Length;
		gridWidth = rows[0].Length;
		grid = new Tile[gridWidth, gridHeight];
		gridXPos = new float[gridWidth];
		gridYPos = new float[gridHeight];
		for (int x = 0; x < gridWidth; x++){
			gridXPos[x] = x * tileSize;
		}
		for (int y = 0; y < gridHeight; y++){
			gridYPos[y] = -y * tileSize;
		}

		for (int y = 0; y < gridHeight; y++){
			for (int x = 0; x < gridWidth; x++){
				char c = rows[y][x];
				Tile tile = PoolManager.Pools["Pool"].Spawn("Tile").GetComponent<Tile>();
				tile.transform.parent = tileAnchor;
				tile.transform.localPosition = new Vector3(gridXPos[x], gridYPos[y], 0);
				tile.x = x;
				tile.y = y;
				tile.type = c == '.' ? Tile.Type.free : c == '~' ? Tile.Type.lava : Tile.Type.wall;
				// The placeholder art is the level's own character.
				tile.sprite.SetSprite(c.ToString());
				// Lower rows draw over the rows above them.
				tile.sprite.SortingOrder = y * 10;
				if ("^v<>".IndexOf(c) >= 0){
					tile.isSpikeWall = true;
					SpikeWall spikeWall = tile.gameObject.AddComponent<SpikeWall>();
					spikeWall.hasSpikesTop = c == '^';
					spikeWall.hasSpikesBottom = c == 'v';
					spikeWall.hasSpikesLeft = c == '<';
					spikeWall.hasSpikesRight = c == '>';
				}
				grid[x, y] = tile;
			}
		}

		spawnController.Spawn();
		uiController.UpdateButtonUI();
	}

	public int GetID(){
		return ++lastID;
	}

	public void Shake(float strength, float duration){
		StartCoroutine(CoShake(strength, duration));
	}

	/// <summary>
	/// Shakes the board by up to strength units each frame, then puts it back where it stands.
	/// </summary>
	public IEnumerator CoShake(float strength, float duration){
		for (float time = 0; time < duration; time += Time.deltaTime){
			transform.localPosition = boardPosition + new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0);
			yield return null;
		}
		transform.localPosition = boardPosition;
	}

	/// <summary>
	/// Tweens the unit to the tile; the callers update the grid.
	/// </summary>
	public IEnumerator CoMoveTo(Unit unit, int x, int y){
		unit.transform.DOLocalMove(new Vector3(gridXPos[x], gridYPos[y] + unitTileOffset, 0), 0.2f).SetEase(Ease.InOutSine);
		yield return new WaitForSeconds(0.2f);
	}

	/// <summary>
	/// Takes the unit off its tile and out of units and returns it to the pool. The unit stays
	/// busy until it is gone, so whoever waits on it waits for the death.
	/// </summary>
	public IEnumerator CoKillUnit(Unit unit, Unit.DeathType deathType){
		unit.isBusy = true;
		AudioController.Play(deathType + "Death");
		yield return new WaitForSeconds(0.3f);
		// A unit killed by spikes never left its tile, and its pusher may already stand there.
		if (grid[unit.x, unit.y].unit == unit){
			grid[unit.x, unit.y].unit = null;
		}
		units.Remove(unit);
		PoolManager.Pools["Pool"].Despawn(unit.transform, PoolManager.Pools["Pool"].transform);
		unit.isBusy = false;
	}

	/// <summary>
	/// One more link in the chain (reset starts a new chain at 1); the count pops up in a text
	/// bubble at position and goes again.
	/// </summary>
	public void AddChainMeter(bool reset, Vector3 position){
		chainMeter = reset ? 1 : chainMeter + 1;
		uiController.UpdateButtonUI();
		TextBubble bubble = PoolManager.Pools["Pool"].Spawn("TextBubble").GetComponent<TextBubble>();
		bubble.CreateTextBubble(chainMeter.ToString(), new Color32(255, 255, 255, 255), position);
		StartCoroutine(CoRemoveTextBubble(bubble));
	}

	IEnumerator CoRemoveTextBubble(TextBubble bubble){
		yield return new WaitForSeconds(1f);
		yield return bubble.CoRemove();
	}

	/// <summary>
	/// Loses the whole chain when reset is set, else one link.
	/// </summary>
	public void RemoveChainMeter(bool reset){
		chainMeter = reset || chainMeter == 0 ? 0 : chainMeter - 1;
		uiController.UpdateButtonUI();
	}

	public bool IsPlayerDead(){
		return !units.Contains(player) || player.GetComponent<Player>().health <= 0;
	}

	/// <summary>
	/// One turn: the player's step in dir (a stunned player recovers instead), then each enemy's
	/// turn in order, each waited for, until the player is dead.
	/// </summary>
	public IEnumerator CoPlayTurn(Unit.MoveDir dir){
		if (player.isStunned){
			yield return player.stunUnit.CoToggleStun(player, false);
		} else {
			yield return player.moveUnit.CoMove(dir, 1, 1);
		}
		while (player.isBusy){
			yield return null;
		}
		foreach (Unit enemy in new List<Unit>(units)){
			if (IsPlayerDead()){
				yield break;
			}
			if (units.Contains(enemy) && enemy.canThink){
				yield return enemy.GetComponent<AI>().CoTakeTurn();
			}
		}
	}
}
