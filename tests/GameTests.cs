/*
 * Drives the game end to end through the same Scene.Build and EngineLoop calls as the host,
 * passing level text so each test controls the board. Open makes a 9 by 9 level of '.' rows with
 * chosen tiles marked, Arrange clears the grid, places the player and the wanted enemies through
 * Put and despawns the rest, and Turn plays one move to completion. Each test builds its scene
 * first and arranges after, because Arrange picks from the units the spawn made. AssertAt checks
 * that a unit's own coordinates and the grid cell agree.
 */
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using Xunit;

// The engine loop, the pool and GameController.Instance are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	/// <summary>
	/// Short names so turns read as Turn(gc, Left).
	/// </summary>
	const Unit.MoveDir Up = Unit.MoveDir.up, Down = Unit.MoveDir.down, Left = Unit.MoveDir.left, Right = Unit.MoveDir.right;

	/// <summary>The scene as the host builds it, run until idle. A null level is Resources/Level.txt.</summary>
	static GameController Play(string mode, int seed, int depth, string level)
	{
		GameController gc = Scene.Build(mode, seed, depth, level);
		EngineLoop.RunUntilIdle();
		return gc;
	}

	/// <summary>An open 9 by 9 level with the given tiles set.</summary>
	static string Open(params (int x, int y, char tile)[] marks)
	{
		// Rows are indexed by y and columns by x; row 0 becomes the first line of the level text.
		char[][] rows = Enumerable.Range(0, 9).Select(_ => ".........".ToCharArray()).ToArray();
		foreach (var mark in marks)
		{
			// A later mark on the same tile overwrites an earlier one.
			rows[mark.y][mark.x] = mark.tile;
		}
		return string.Join("\n", rows.Select(row => new string(row)));
	}

	/// <summary>
	/// Moves the player and the first enemy of each listed type to the given tiles and takes the
	/// other enemies off the board. Returns the listed enemies.
	/// </summary>
	static Unit[] Arrange(GameController gc, int px, int py, params (Unit.UnitType type, int x, int y)[] keep)
	{
		// Every cell holding a unit is emptied first, so no stale reference remains even when a
		// new spot overlaps an old one.
		foreach (Unit unit in gc.units)
		{
			gc.grid[unit.x, unit.y].unit = null;
		}
		Put(gc, gc.player, px, py);
		// Takes the first unit of each listed type; First throws if the spawn made none of that
		// type.
		Unit[] enemies = keep.Select(k => Put(gc, gc.units.First(u => u.unitType == k.type), k.x, k.y)).ToArray();
		// ToList copies the selection because the loop removes from gc.units while going over it.
		foreach (Unit unit in gc.units.Where(u => u != gc.player && !enemies.Contains(u)).ToList())
		{
			gc.units.Remove(unit);
			PoolManager.Pools["Pool"].Despawn(unit.transform, PoolManager.Pools["Pool"].transform);
		}
		return enemies;
	}

	static Unit Put(GameController gc, Unit unit, int x, int y)
	{
		gc.grid[x, y].unit = unit;
		unit.x = x;
		unit.y = y;
		// Moves the view to match the model, using the grid's column and row positions plus the
		// unit's offset above its tile.
		unit.transform.localPosition = new Vector3(gc.gridXPos[x], gc.gridYPos[y] + gc.unitTileOffset, 0);
		return unit;
	}

	static void Turn(GameController gc, Unit.MoveDir dir)
	{
		gc.StartCoroutine(gc.CoPlayTurn(dir));
		// Runs the player's move and the enemies' replies fully before any assertion.
		EngineLoop.RunUntilIdle();
	}

	static void AssertAt(GameController gc, Unit unit, int x, int y)
	{
		// Both the unit's fields and the grid cell must agree, since the game reads either.
		Assert.Equal((x, y), (unit.x, unit.y));
		Assert.Same(unit, gc.grid[x, y].unit);
	}

	static int Health(GameController gc) => gc.player.GetComponent<Player>().health;

	// Spawning.

	[Fact]
	public void NormalLevelSpawnsDepthPlusThreeEnemiesInListOrderOutOfSightAndAnExit()
	{
		GameController gc = Play("normal", 3, 2, null);

		Assert.Equal(new[] { Unit.UnitType.player, Unit.UnitType.enemyMelee, Unit.UnitType.enemyArcher, Unit.UnitType.enemyBomb, Unit.UnitType.enemyRam, Unit.UnitType.enemyHook },
			gc.units.Select(u => u.unitType));
		foreach (Unit unit in gc.units)
		{
			Assert.Same(unit, gc.grid[unit.x, unit.y].unit);
		}
		// More than 250 local units (2.5 tiles) from the player's tile.
		Assert.All(gc.units.Skip(1), enemy => Assert.True((enemy.x - gc.player.x) * (enemy.x - gc.player.x) + (enemy.y - gc.player.y) * (enemy.y - gc.player.y) > 6.25));
		foreach ((int dx, int dy) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
		{
			// Walks out from the player in each direction until a wall or the edge, so no enemy
			// spawns in a straight line of sight.
			for (int x = gc.player.x + dx, y = gc.player.y + dy; x >= 0 && y >= 0 && x < gc.gridWidth && y < gc.gridHeight && gc.grid[x, y].type != Tile.Type.wall; x += dx, y += dy)
			{
				Assert.Null(gc.grid[x, y].unit);
			}
		}
		Tile exit = gc.spawnController.exit;
		Assert.Equal(Tile.Type.free, exit.type);
		Assert.Null(exit.unit);
	}

	[Fact]
	public void DailyLevelIsTheSameForTheSameSeedAndSpawnsOnlyThroughTheMimicBranch()
	{
		// Lists every unit's type, spot and abilities plus the exit, so two scenes can be compared
		// as one string.
		string Board(GameController gc) => string.Join(" ", gc.units.Select(u => $"{u.unitType}@{u.x},{u.y}[{string.Join("+", u.abilityTypes)}]")) + $" exit {gc.spawnController.exit.x},{gc.spawnController.exit.y}";

		GameController first = Play("daily", 20261214, 4, null);
		string board = Board(first);
		List<Unit> enemies = first.units.Skip(1).ToList();

		Assert.Equal(board, Board(Play("daily", 20261214, 4, null)));
		Assert.Equal(7, enemies.Count);
		Assert.Contains(enemies, e => e.unitType == Unit.UnitType.enemyMimic);
		// Mimics carry exactly two abilities and every other enemy none.
		Assert.All(enemies, e => Assert.Equal(e.unitType == Unit.UnitType.enemyMimic ? 2 : 0, e.abilityTypes.Count));
	}

	[Fact]
	public void TutorialPutsThePlayerAtOneOneWithNoEnemies()
	{
		GameController gc = Play("tutorial", 1, 3, null);

		Assert.Equal((1, 1), (gc.player.x, gc.player.y));
		Assert.Single(gc.units);
		Assert.NotNull(gc.spawnController.exit);
	}

	// The player's step and the push.

	[Fact]
	public void PlayerPushesEnemyOneTileOnAndTheChainMeterPopsUp()
	{
		GameController gc = Play("normal", 1, 4, Open());
		Unit melee = Arrange(gc, 2, 4, (Unit.UnitType.enemyMelee, 3, 4))[0];

		gc.StartCoroutine(gc.CoPlayTurn(Right));
		// Read before running the loop, because the bubble is back in the pool once the turn ends.
		TextBubble bubble = Object.FindObjectsOfType<TextBubble>().Single();
		Assert.Equal("1", bubble.text.text);
		// The pushed enemy's spot: tile 3 is at x 300, and the board shakes by up to 10.
		Assert.InRange(bubble.transform.position.x, 290, 310);
		EngineLoop.RunUntilIdle();

		AssertAt(gc, melee, 4, 4);
		AssertAt(gc, gc.player, 3, 4);
		Assert.Null(gc.grid[2, 4].unit);
		Assert.Equal(1, gc.chainMeter);
		Assert.Equal(1, gc.uiController.chainMeterShown);
		Assert.False(PoolManager.Pools["Pool"].IsSpawned(bubble.transform));
	}

	[Fact]
	public void PushMovesAWholeChainButAWallOrTheEdgeStopsIt()
	{
		GameController gc = Play("normal", 1, 4, Open());
		Unit[] chain = Arrange(gc, 1, 4, (Unit.UnitType.enemyMelee, 2, 4), (Unit.UnitType.enemyArcher, 3, 4));
		Turn(gc, Right);
		AssertAt(gc, gc.player, 2, 4);
		AssertAt(gc, chain[0], 3, 4);
		AssertAt(gc, chain[1], 4, 4);

		// A wall behind the enemy blocks the push: nothing moves and the chain meter stays 0.
		gc = Play("normal", 1, 4, Open((3, 4, '#')));
		Unit melee = Arrange(gc, 1, 4, (Unit.UnitType.enemyMelee, 2, 4))[0];
		Turn(gc, Right);
		AssertAt(gc, gc.player, 1, 4);
		AssertAt(gc, melee, 2, 4);
		Assert.Equal(0, gc.chainMeter);

		gc = Play("normal", 1, 4, Open());
		// Column 8 is the last of the 9, so the grid edge blocks the push like a wall.
		melee = Arrange(gc, 7, 4, (Unit.UnitType.enemyMelee, 8, 4))[0];
		Turn(gc, Right);
		AssertAt(gc, gc.player, 7, 4);
		AssertAt(gc, melee, 8, 4);
	}

	[Fact]
	public void EnemyPushedOntoLavaOrIntoFacingSpikesDiesButSpikesFacingAwayStopIt()
	{
		// Pushing right onto lava, or onto spikes drawn '<' that face the pushed enemy, kills it
		// and leaves the tile empty while the player steps in.
		foreach (char deadly in new[] { '~', '<' })
		{
			GameController gc = Play("normal", 1, 4, Open((3, 4, deadly)));
			Unit melee = Arrange(gc, 1, 4, (Unit.UnitType.enemyMelee, 2, 4))[0];
			Turn(gc, Right);
			Assert.DoesNotContain(melee, gc.units);
			Assert.False(PoolManager.Pools["Pool"].IsSpawned(melee.transform));
			Assert.Null(gc.grid[3, 4].unit);
			AssertAt(gc, gc.player, 2, 4);
		}

		GameController walled = Play("normal", 1, 4, Open((3, 4, '>')));
		Unit stopped = Arrange(walled, 1, 4, (Unit.UnitType.enemyMelee, 2, 4))[0];
		Turn(walled, Right);
		Assert.Contains(stopped, walled.units);
		AssertAt(walled, stopped, 2, 4);
		AssertAt(walled, walled.player, 1, 4);
	}

	[Fact]
	public void PushingABlockerStunsThePlayerWhoLosesTheChainAndRecoversInsteadOfMoving()
	{
		GameController gc = Play("normal", 1, 4, Open());
		Unit blocker = Arrange(gc, 1, 4, (Unit.UnitType.enemyBlocker, 2, 4))[0];
		// Set to 2 so the reset to 0 is visible.
		gc.chainMeter = 2;

		Turn(gc, Right);
		Assert.True(gc.player.isStunned);
		Assert.Equal(0, gc.chainMeter);
		AssertAt(gc, gc.player, 1, 4);
		AssertAt(gc, blocker, 2, 4);

		// The whole next turn goes to recovering; the Up move does not happen.
		Turn(gc, Up);
		Assert.False(gc.player.isStunned);
		AssertAt(gc, gc.player, 1, 4);
	}

	[Fact]
	public void PlayerStepsOntoAFreeTileButNotOffTheGrid()
	{
		GameController gc = Play("normal", 1, 4, Open());
		Arrange(gc, 0, 4);

		Turn(gc, Left);
		AssertAt(gc, gc.player, 0, 4);
		Turn(gc, Right);
		AssertAt(gc, gc.player, 1, 4);
		Assert.Null(gc.grid[0, 4].unit);
	}

	// The enemies' turns. The player stands at the left edge and steps off the grid,
	// which leaves it where it is.

	[Fact]
	public void MeleeAndBlockerNextToThePlayerStab()
	{
		GameController gc = Play("normal", 1, 4, Open());
		// Two stabs of 1 each bring health from 3 to 1.
		Arrange(gc, 0, 4, (Unit.UnitType.enemyMelee, 1, 4), (Unit.UnitType.enemyBlocker, 0, 5));

		Turn(gc, Left);
		Assert.Equal(1, Health(gc));
	}

	[Fact]
	public void ArcherWithAClearLineShoots()
	{
		GameController gc = Play("normal", 1, 4, Open());
		Unit archer = Arrange(gc, 0, 4, (Unit.UnitType.enemyArcher, 5, 4))[0];

		Turn(gc, Left);
		Assert.Equal(2, Health(gc));
		AssertAt(gc, archer, 5, 4);
		// The projectile is back in the pool.
		Assert.Equal(2, Object.FindObjectsOfType<Unit>().Length);
	}

	[Fact]
	public void ArcherBehindAWallOrAnObstacleStepsTowardThePlayer()
	{
		GameController gc = Play("normal", 1, 4, Open((3, 4, '#')));
		Unit archer = Arrange(gc, 0, 4, (Unit.UnitType.enemyArcher, 5, 4))[0];
		Turn(gc, Left);
		Assert.Equal(3, Health(gc));
		AssertAt(gc, archer, 4, 4);

		gc = Play("normal", 1, 4, Open());
		Unit[] units = Arrange(gc, 0, 4, (Unit.UnitType.enemyArcher, 5, 4), (Unit.UnitType.enemyBomb, 2, 4));
		// Marked as an obstacle, the bomb blocks the archer's line as the wall did.
		units[1].isObstacle = true;
		Turn(gc, Left);
		Assert.Equal(3, Health(gc));
		AssertAt(gc, units[0], 4, 4);
	}

	[Fact]
	public void RamChargesAndPushesThePlayerAlong()
	{
		// The wall above keeps the player at 4,4 on Up, so only the ram's charge moves it, to the
		// edge at 0,4.
		GameController gc = Play("normal", 1, 4, Open((4, 3, '#')));
		Unit ram = Arrange(gc, 4, 4, (Unit.UnitType.enemyRam, 8, 4))[0];

		Turn(gc, Up);
		AssertAt(gc, ram, 4, 4);
		AssertAt(gc, gc.player, 0, 4);
		Assert.False(gc.player.isStunned);
	}

	[Fact]
	public void RamPinningThePlayerAgainstTheEdgeStunsIt()
	{
		GameController gc = Play("normal", 1, 4, Open());
		// Three tiles away the ram charges to 1,4, and with nowhere to push the player it stuns it
		// instead of hurting it.
		Unit ram = Arrange(gc, 0, 4, (Unit.UnitType.enemyRam, 3, 4))[0];

		Turn(gc, Left);
		Assert.True(gc.player.isStunned);
		AssertAt(gc, gc.player, 0, 4);
		AssertAt(gc, ram, 1, 4);
	}

	[Fact]
	public void EnemyThatCannotAttackStepsTowardThePlayerOntoAFreeTileOnly()
	{
		// The wall at 3,0 and lava at 4,1 block the hook's steps toward the player, so it stays;
		// the melee and the bomb each close one tile.
		GameController gc = Play("normal", 1, 4, Open((3, 0, '#'), (4, 1, '~')));
		Unit[] units = Arrange(gc, 0, 4, (Unit.UnitType.enemyMelee, 0, 8), (Unit.UnitType.enemyBomb, 3, 4), (Unit.UnitType.enemyHook, 4, 0));

		Turn(gc, Left);
		AssertAt(gc, units[0], 0, 7);
		AssertAt(gc, units[1], 2, 4);
		AssertAt(gc, units[2], 4, 0);
		Assert.Equal(3, Health(gc));
	}

	[Fact]
	public void StunnedEnemyRecoversOnItsTurnAndActsOnTheNext()
	{
		GameController gc = Play("normal", 1, 4, Open());
		Unit melee = Arrange(gc, 0, 4, (Unit.UnitType.enemyMelee, 1, 4))[0];
		// Stuns the melee directly, outside any turn.
		melee.StartCoroutine(melee.stunUnit.CoToggleStun(melee, true));
		EngineLoop.RunUntilIdle();
		Assert.Equal("stun", melee.SWF.sequence);

		Turn(gc, Left);
		Assert.False(melee.isStunned);
		Assert.Equal("idle", melee.SWF.sequence);
		Assert.Equal(3, Health(gc));
		Turn(gc, Left);
		Assert.Equal(2, Health(gc));
	}

	[Fact]
	public void MimicUsesItsTwoAbilitiesOnSuccessiveTurns()
	{
		// Daily seed 12 gives a mimic whose abilities are meele then push, in that order.
		GameController gc = Play("daily", 12, 0, Open());
		Unit mimic = Arrange(gc, 0, 4, (Unit.UnitType.enemyMimic, 1, 4))[0];
		Assert.Equal(new[] { Unit.AbilityType.meele, Unit.AbilityType.push }, mimic.abilityTypes);

		// Stab: the player is hurt where it stands.
		Turn(gc, Left);
		Assert.Equal(2, Health(gc));
		Assert.False(gc.player.isStunned);
		// After a use, the icon shows the ability to come next.
		Assert.Equal("push", mimic.animationController.mimicAbilityIcon.spriteName);

		// Ram: pinned against the edge, the player is stunned and not hurt.
		Turn(gc, Left);
		Assert.Equal(2, Health(gc));
		Assert.True(gc.player.isStunned);
		Assert.Equal("meele", mimic.animationController.mimicAbilityIcon.spriteName);
	}
}
