/*
 * Spawns one level's units onto the grid held by GC. Spawn calls SpawnPlayer, which places the
 * player and then calls SpawnEnemies. SpawnEnemies places enemies away from the player and finally
 * starts the level controller's exit coroutine. Both methods read the same ObscuredPrefs
 * "gameMode" string: "daily" switches tile picks to GC.seededRand and turns every enemy into a
 * mimic, and "tutorial" uses fixed tiles. Each spawned unit is written into GC.grid, given an ID
 * from GC.GetID and added to GC.units. SpawnEnemies reads GC.player, so the player must be placed
 * first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GAF;
using GAF.Core;
using PathologicalGames;
using CodeStage.AntiCheat.ObscuredTypes;

public class SpawnController : MonoBehaviour {

	public GameController GC;
	public Tile exit;
	/// <summary>
	/// Entry point for populating a level; the whole chain runs from here, ending with the exit
	/// spawn.
	/// </summary>
	public void Spawn()
	{
		SpawnPlayer();
	}

	void SpawnPlayer()
	{
		// Only the tile type is checked here, not whether a unit already stands on it.
		// SpawnEnemies adds that check.
		List<Tile> currentFreeTiles = new List<Tile>();


		for(int y = 0; y < GC.gridHeight; y++)
		{
			for (int x = 0; x < GC.gridWidth; x++)
			{
				if (GC.grid[x,y].type == Tile.Type.free)
				{
					currentFreeTiles.Add(GC.grid[x,y]);
				}
			}
		}


		// The player is a generic pooled "Unit" that gets its player-specific components added
		// here. The unit links must be set on the added components before they are used.
		var player = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();

		var playerObject = player.gameObject.AddComponent<Player>();
		player.moveUnit = player.gameObject.AddComponent<MoveUnit>();
		player.moveUnit.unit = player;
		player.stunUnit = player.gameObject.AddComponent<StunUnit>();
		player.pushUnit = player.gameObject.AddComponent<PushUnit>();
		player.hookUnit = player.gameObject.AddComponent<HookUnit>();
		player.hookUnit.unit = player;
		player.unitType = Unit.UnitType.player;

		playerObject.unit = player;
		playerObject.unit.animationController = playerObject.gameObject.AddComponent<AnimationController>();

		player.sprite.SetSprite("player");
		player.sprite.scale = new Vector3(1,1,1);
		player.sprite.color = new Color32(255,255,255,255);

		// The GAF animation is a separate pooled object. It is parented to the unit and reset to
		// zero offset and unit scale, so it follows the unit exactly.
		player.SWF = PoolManager.Pools["Pool"].Spawn("player").GetComponent<GAFMovieClip>();
		player.SWF.transform.parent = player.transform;
		player.SWF.transform.localPosition = Vector3.zero;
		player.SWF.transform.localScale = Vector3.one;

		// Normal mode uses UnityEngine.Random. Daily mode redraws the index from GC.seededRand, so
		// the pick comes from that generator's sequence.
		int randomNumber = Random.Range(0, currentFreeTiles.Count);
		var randomTile = currentFreeTiles[Random.Range(0, currentFreeTiles.Count)];

		if (ObscuredPrefs.GetString("gameMode") == "daily")
		{
			randomNumber = GC.seededRand.Next(0, currentFreeTiles.Count);
		}

		randomTile = currentFreeTiles[randomNumber];

		if (ObscuredPrefs.GetString("gameMode") == "tutorial")
		{
			// Tutorial mode ignores the draw and always uses grid tile (1,1).
			randomTile = GC.grid[1,1];
		}

		int gridPosX = randomTile.x;
		int gridPosY = randomTile.y;
		

		playerObject.transform.parent = GC.unitAnchor;
		playerObject.transform.localPosition = new Vector3(GC.gridXPos[gridPosX], GC.gridYPos[gridPosY] + GC.unitTileOffset + 3000, 0);

		// The tile records its occupant. SpawnEnemies then skips this tile because its unit is no
		// longer null.
		GC.grid[gridPosX,gridPosY].unit = player;

		player.ID = GC.GetID();
		player.x = gridPosX;
		player.y = gridPosY;

		player.name = "Player / " + player.ID;

		GC.player = player;
		player.hasShield = true;

		foreach (var frame in player.SWF.GetComponentsInChildren<Renderer>())
		{
			// Two above the tile's sorting order, so the player's animation frames draw over the
			// tile it stands on.
			frame.sortingOrder = GC.grid[player.x, player.y].sprite.SortingOrder + 2;
		}

		foreach (var frame in GC.player.SWF.GetComponentsInChildren<GAFMovieClip>())
		{
			// Each movie clip in the player's animation gets an opaque white tint with a zero
			// offset.
			frame.setColorAndOffset(new Color(1f, 1f, 1f, 1f), Vector4.zero);
		}

		GC.units.Add(player);

		SpawnEnemies();

	}

	/// <summary>
	/// Picks enemy tiles that are free, empty, more than 250 local units from the player's tile and not on
	/// a straight wall-free line from the player's tile. It then spawns depth + 3 enemies and
	/// starts the exit spawn.
	/// </summary>
	public void SpawnEnemies()
	{
		List<Tile> currentFreeTiles = new List<Tile>();

		for(int y = 0; y < GC.gridHeight; y++)
		{
			for (int x = 0; x < GC.gridWidth; x++)
			{
				// A candidate must be free terrain with no unit on it.
				if (GC.grid[x,y].type == Tile.Type.free && GC.grid[x,y].unit == null)
				{
					// Distance is measured in local positions, not tiles, so how many tiles 250
					// covers depends on the grid spacing. It is taken from the player's tile, as the
					// player itself still stands 3000 units above it.
					float distance = Vector2.Distance(new Vector2(GC.grid[x,y].transform.localPosition.x, GC.grid[x,y].transform.localPosition.y),
						new Vector2(GC.grid[GC.player.x, GC.player.y].transform.localPosition.x, GC.grid[GC.player.x, GC.player.y].transform.localPosition.y));
					float range = 250;
					if(distance > range)
					{
						currentFreeTiles.Add(GC.grid[x,y]);
					}
				}
			}
		}

		// Walks outward from the player's tile in the four straight directions. Each walk stops at
		// the first wall or the grid edge. Candidate tiles passed on the way are collected and
		// then removed, so no enemy starts in a straight wall-free line from the player. For
		// example, with the player at (2,3) and direction 0, it checks (3,3), (4,3) and onward
		// until a wall. Tiles holding units do not stop the walk.
		List<Tile> lineOfSight = new List<Tile>();
		int dirX = 1, dirY = 0;
		bool foundWall = false;

		for(int i = 0; i < 4; i++)
		{

			foundWall = false;

			switch(i)
			{
				case 0:
				dirX = 1;
				dirY = 0;
				break;

				case 1:
				dirX = -1;
				dirY = 0;
				break;

				case 2:
				dirX = 0;
				dirY = 1;
				break;

				case 3:
				dirX = 0;
				dirY = -1;
				break;
			}

			// The bounds check runs before the grid is indexed, so the walk never reads outside
			// the grid.
			while ( (GC.player.x + dirX < GC.gridWidth && GC.player.x + dirX >= 0 && GC.player.y + dirY < GC.gridHeight && GC.player.y + dirY >= 0) && foundWall == false)
			{
				var loopTile = GC.grid[GC.player.x+dirX, GC.player.y+dirY];

				if(loopTile.type != Tile.Type.wall)
				{
					if (currentFreeTiles.Contains(loopTile))
					{
						lineOfSight.Add(loopTile);
					}
				}
				else
				{
					foundWall = true;
				}

				// Grows the offset by one step along the current direction, so each pass looks one
				// tile further out.
				switch(i)
				{
					case 0:
					dirX += 1;
					break;

					case 1:
					dirX += -1;
					break;

					case 2:
					dirY += +1;
					break;

					case 3:
					dirY += -1;
					break;
				}


			}
		}

		foreach(var tile in lineOfSight)
		{
			currentFreeTiles.Remove(tile);
		}

		// The enemy count grows with depth: depth 0 gives 3 enemies and depth 5 gives 8.
		int enemyCount = GameController.Instance.depth + 3;

		List<Unit.UnitType> enemyTypes = new List<Unit.UnitType>
		{
			Unit.UnitType.enemyMelee,
			Unit.UnitType.enemyArcher,
			Unit.UnitType.enemyBomb,
			Unit.UnitType.enemyRam,
			Unit.UnitType.enemyHook,
			Unit.UnitType.enemyFlying,
			Unit.UnitType.enemyBlocker
		};

		// Index into enemyTypes that wraps around after the last entry. With 8 enemies and 7
		// types, the order is melee, archer, bomb, ram, hook, flying, blocker, then melee again.
		int enemyTypeCount = 0;

		if (ObscuredPrefs.GetString("gameMode") == "tutorial")
		{
			// Setting the count to 0 means the spawn loop below creates no enemies in tutorial
			// mode.
			enemyCount = 0;
			enemyTypes = new List<Unit.UnitType>
			{
				Unit.UnitType.enemyMelee,
				Unit.UnitType.enemyArcher,
				Unit.UnitType.enemyRam,
				Unit.UnitType.enemyBomb,
				Unit.UnitType.enemyFlying
			};

			currentFreeTiles = new List<Tile>
			{
				GC.grid[4,4],
				GC.grid[8,4],
				GC.grid[1,6],
				GC.grid[3,8],
				GC.grid[6,8]
			};
		}

		for(int i = 0; i < enemyCount; i++)
		{
			// Each placed enemy removes its tile from the list. Once no candidates are left, the
			// remaining iterations do nothing, so fewer than enemyCount enemies may appear.
			if (currentFreeTiles.Count > 0)
			{

				var enemy = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();

				enemy.unitType = enemyTypes[enemyTypeCount];
				enemyTypeCount++;
				if (enemyTypeCount > enemyTypes.Count - 1)
				{
					enemyTypeCount = 0;
				}

				// Daily mode overrides the rotated type, so every daily enemy enters the mimic
				// branch below.
				if (ObscuredPrefs.GetString("gameMode") == "daily")
				{
					enemy.unitType = Unit.UnitType.enemyMimic;
				}

				if (ObscuredPrefs.GetString("gameMode") == "tutorial")
				{
					enemy.unitType = enemyTypes[i];
				}

				enemy.moveUnit = enemy.gameObject.AddComponent<MoveUnit>();
				enemy.moveUnit.unit = enemy;
				enemy.stunUnit = enemy.gameObject.AddComponent<StunUnit>();
				enemy.pushUnit = enemy.gameObject.AddComponent<PushUnit>();
				enemy.hookUnit = enemy.gameObject.AddComponent<HookUnit>();
				enemy.hookUnit.unit = enemy;
				enemy.isEnemy = true;
				// The AI component is added here because the mimic setup further down reads its
				// nextAbilityType.
				enemy.gameObject.AddComponent<AI>();

				enemy.sprite.SetSprite(enemy.unitType.ToString());
				enemy.sprite.scale = new Vector3(1,1,1);
				enemy.sprite.color = new Color32(255,255,255,255);
				enemy.gameObject.transform.localScale = Vector3.one;

				// Each type gets its behaviour component and its own pooled animation. Mimics get
				// abilities from GC.seededRand.
				switch(enemy.unitType)
				{
					case Unit.UnitType.enemyMelee:
					enemy.unitType = Unit.UnitType.enemyMelee;
					enemy.gameObject.AddComponent<StabBehavior>();
					enemy.SWF = PoolManager.Pools["Pool"].Spawn("meleeAnim").GetComponent<GAFMovieClip>();
					break;

					case Unit.UnitType.enemyArcher:
					enemy.unitType = Unit.UnitType.enemyArcher;
					enemy.gameObject.AddComponent<ShootBehavior>();
					enemy.SWF = PoolManager.Pools["Pool"].Spawn("rangedAnim").GetComponent<GAFMovieClip>();
					break;

					case Unit.UnitType.enemyRam:
					enemy.unitType = Unit.UnitType.enemyRam;
					enemy.gameObject.AddComponent<RamBehavior>();
					enemy.SWF = PoolManager.Pools["Pool"].Spawn("pushAnim").GetComponent<GAFMovieClip>();
					break;

					case Unit.UnitType.enemyBomb:
					enemy.unitType = Unit.UnitType.enemyBomb;
					enemy.canThrowBomb = true;
					enemy.gameObject.AddComponent<ThrowBombBehavior>();
					enemy.SWF = PoolManager.Pools["Pool"].Spawn("bombAnim").GetComponent<GAFMovieClip>();
					break;

					case Unit.UnitType.enemyFlying:
					enemy.unitType = Unit.UnitType.enemyFlying;
					enemy.isFlying = true;
					enemy.canFly = true;
					enemy.gameObject.AddComponent<TeleportBehavior>();
					enemy.SWF = PoolManager.Pools["Pool"].Spawn("flyingAnim").GetComponent<GAFMovieClip>();
					break;

					case Unit.UnitType.enemyHook:
					enemy.unitType = Unit.UnitType.enemyHook;
					enemy.gameObject.AddComponent<HookBehavior>();
					enemy.SWF = PoolManager.Pools["Pool"].Spawn("hookAnim").GetComponent<GAFMovieClip>();
					break;

					case Unit.UnitType.enemyBlocker:
					enemy.unitType = Unit.UnitType.enemyBlocker;
					enemy.canBlock = true;
					enemy.gameObject.AddComponent<StabBehavior>();
					enemy.SWF = PoolManager.Pools["Pool"].Spawn("blockerAnim").GetComponent<GAFMovieClip>();
					break;

					case Unit.UnitType.enemyMimic:
					enemy.unitType = Unit.UnitType.enemyMimic;
					// Mimic abilities are rebuilt from an empty list on each spawn.
					enemy.abilityTypes.Clear();

					var mimicRandomNum = GC.seededRand.Next(1,3);

					// A result of 1 turns the mimic into one ordinary enemy type picked from the
					// six abilities. This replaces unitType, so the mimic-only steps below are
					// skipped for it. Any other result runs the combination loop that many times.
					if (mimicRandomNum == 1)
					{
						List<Unit.AbilityType> abilityTypes = new List<Unit.AbilityType>
						{
							Unit.AbilityType.meele,
							Unit.AbilityType.ranged,
							Unit.AbilityType.push,
							Unit.AbilityType.hook,
							Unit.AbilityType.bomb,
							Unit.AbilityType.teleport
						};
						int rand = GC.seededRand.Next(0,abilityTypes.Count);

						var abilityType = abilityTypes[rand];

						switch(abilityType)
						{
							case Unit.AbilityType.meele:
							enemy.unitType = Unit.UnitType.enemyMelee;
							enemy.gameObject.AddComponent<StabBehavior>();
							enemy.SWF = PoolManager.Pools["Pool"].Spawn("meleeAnim").GetComponent<GAFMovieClip>();
							break;

							case Unit.AbilityType.ranged:
							enemy.unitType = Unit.UnitType.enemyArcher;
							enemy.gameObject.AddComponent<ShootBehavior>();
							enemy.SWF = PoolManager.Pools["Pool"].Spawn("rangedAnim").GetComponent<GAFMovieClip>();
							break;

							case Unit.AbilityType.push:
							enemy.unitType = Unit.UnitType.enemyRam;
							enemy.gameObject.AddComponent<RamBehavior>();
							enemy.SWF = PoolManager.Pools["Pool"].Spawn("pushAnim").GetComponent<GAFMovieClip>();
							break;

							case Unit.AbilityType.hook:
							enemy.unitType = Unit.UnitType.enemyHook;
							enemy.gameObject.AddComponent<HookBehavior>();
							enemy.SWF = PoolManager.Pools["Pool"].Spawn("hookAnim").GetComponent<GAFMovieClip>();
							break;

							case Unit.AbilityType.teleport:
							enemy.unitType = Unit.UnitType.enemyFlying;
							enemy.isFlying = true;
							enemy.canFly = true;
							enemy.gameObject.AddComponent<TeleportBehavior>();
							enemy.SWF = PoolManager.Pools["Pool"].Spawn("flyingAnim").GetComponent<GAFMovieClip>();
							break;

							case Unit.AbilityType.bomb:
							enemy.unitType = Unit.UnitType.enemyBomb;
							enemy.canThrowBomb = true;
							enemy.gameObject.AddComponent<ThrowBombBehavior>();
							enemy.SWF = PoolManager.Pools["Pool"].Spawn("bombAnim").GetComponent<GAFMovieClip>();
							break;
						}

						enemy.SWF.transform.parent = enemy.transform;
						enemy.SWF.transform.localPosition = Vector3.zero;
						enemy.SWF.transform.localScale = Vector3.one;

						enemy.sprite.SetSprite(enemy.unitType.ToString());

						abilityTypes.RemoveAt(rand);

					}

					else
					{

						List<Unit.AbilityType> abilityTypes = new List<Unit.AbilityType>
						{
							Unit.AbilityType.meele,
							Unit.AbilityType.ranged,
							Unit.AbilityType.push,
							Unit.AbilityType.hook,
							Unit.AbilityType.bomb,
							Unit.AbilityType.teleport,
							Unit.AbilityType.shield
						};

						// Each pick is removed from the list after use, so a mimic never gets the
						// same ability twice. Shield adds no component; it only sets canBlock.
						for(int j = 0; j < mimicRandomNum; j++)
						{
							int rand = GC.seededRand.Next(0,abilityTypes.Count);

							var abilityType = abilityTypes[rand];

							switch(abilityType)
							{
								case Unit.AbilityType.meele:
								enemy.gameObject.AddComponent<StabBehavior>();

								break;

								case Unit.AbilityType.ranged:
								enemy.gameObject.AddComponent<ShootBehavior>();

								break;

								case Unit.AbilityType.push:
								enemy.gameObject.AddComponent<RamBehavior>();

								break;

								case Unit.AbilityType.hook:
								enemy.gameObject.AddComponent<HookBehavior>();

								break;

								case Unit.AbilityType.teleport:
								enemy.gameObject.AddComponent<TeleportBehavior>();

								break;

								case Unit.AbilityType.bomb:
								enemy.gameObject.AddComponent<ThrowBombBehavior>();
								enemy.canThrowBomb = true;

								break;

								case Unit.AbilityType.shield:
								enemy.canBlock = true;
								break;
							}

							enemy.abilityTypes.Add(abilityTypes[rand]);

							abilityTypes.RemoveAt(rand);

						}
					}

					// Only mimics that kept the mimic type reach this. Draws below 25 make them
					// flying, and all of them use the shared mimic animation.
					if (enemy.unitType == Unit.UnitType.enemyMimic)
					{
						var random = GC.seededRand.Next(0,101);
						if (random < 25)
						{
							enemy.canFly = true;
							enemy.isFlying = true;
						}

						enemy.SWF = PoolManager.Pools["Pool"].Spawn("mimicAnimation").GetComponent<GAFMovieClip>();
						enemy.SWF.transform.parent = enemy.transform;
						enemy.SWF.transform.localPosition = Vector3.zero;
						enemy.SWF.transform.localScale = Vector3.one;
					}
					break;
				}

				// Runs for every type, so the animation chosen above always follows the enemy's
				// transform.
				enemy.SWF.transform.parent = enemy.transform;
				enemy.SWF.transform.localPosition = Vector3.zero;
				enemy.SWF.transform.localScale = Vector3.one;

				// The animation controller is added only after SWF is assigned.
				enemy.animationController = enemy.gameObject.AddComponent<AnimationController>();
				if (enemy.unitType == Unit.UnitType.enemyMimic)
				{
					enemy.animationController.SetupMimicAbility();
					// Shield has no ability animation, so the update is skipped when the AI's next
					// ability is a shield.
					if(enemy.GetComponent<AI>().nextAbilityType != Unit.AbilityType.shield)
						enemy.animationController.UpdateMimicAbility(enemy.GetComponent<AI>().nextAbilityType);
				}

				// A random integer from 0 to 19 is passed along with the idle animation for each
				// enemy.
				StartCoroutine(enemy.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, Random.Range(0,20)));

				// As with the player, daily mode replaces the UnityEngine.Random index with one
				// drawn from GC.seededRand.
				int randomNumber = Random.Range(0, currentFreeTiles.Count);
				int gridX = 0;
				int gridY = 0;

				if (ObscuredPrefs.GetString("gameMode") == "daily")
				{
					randomNumber = GC.seededRand.Next(0, currentFreeTiles.Count);
				}

				if (ObscuredPrefs.GetString("gameMode") == "tutorial")
				{
					gridX = currentFreeTiles[i].x;
					gridY = currentFreeTiles[i].y;
				}
				else
				{
					gridX = currentFreeTiles[randomNumber].x;
					gridY = currentFreeTiles[randomNumber].y;
				}
				


				enemy.transform.parent = GC.unitAnchor;
				// Unlike the player, enemies are placed directly at their tile's position, with no
				// extra height.
				enemy.transform.localPosition = new Vector3(GC.gridXPos[gridX], GC.gridYPos[gridY] + GC.unitTileOffset, 0);

				GC.grid[gridX,gridY].unit = enemy;

				enemy.ID = GC.GetID();
				enemy.x = gridX;
				enemy.y = gridY;

				// Marks the enemy as ready to act.
				enemy.canThink = true;

				// The sprite and each animation renderer sit two orders above the tile they stand
				// on.
				enemy.sprite.SortingOrder = GC.grid[enemy.x, enemy.y].sprite.SortingOrder + 2;
				if(enemy.SWF)
					foreach (var frame in enemy.SWF.GetComponentsInChildren<Renderer>())
					{
						frame.sortingOrder = GC.grid[enemy.x, enemy.y].sprite.SortingOrder + 2;
					}


				// Produces names such as "enemyArcher / 12".
				enemy.name = enemy.unitType + " / " + enemy.ID;

				GC.units.Add(enemy);

				if (ObscuredPrefs.GetString("gameMode") != "tutorial")
				{
					// Removing the used tile keeps two enemies from sharing a tile and shrinks the
					// range for the next draw.
					currentFreeTiles.RemoveAt(randomNumber);
				}
			}
		}

		// Runs after the loop even when no enemy was spawned.
		StartCoroutine(GC.levelController.CoSpawnExit());

	}


}
