// The start: does the engine's part for the game's scripts. It builds the scene, runs the engine
// until idle, prints the board and takes typed moves, one turn each.
//   dotnet run --project host -- [normal|daily|tutorial] [seed] [depth]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Printed once at start-up and again for any line that is not a move or quit.
	/// </summary>
	const string Commands = "commands: up, down, left, right (or w, s, a, d) play one turn; quit ends the game";

	/// <summary>
	/// Keys are lower case only, which is why the input line is lower-cased before the lookup.
	/// </summary>
	static readonly Dictionary<string, Unit.MoveDir> moves = new Dictionary<string, Unit.MoveDir>
	{
		["up"] = Unit.MoveDir.up, ["w"] = Unit.MoveDir.up,
		["down"] = Unit.MoveDir.down, ["s"] = Unit.MoveDir.down,
		["left"] = Unit.MoveDir.left, ["a"] = Unit.MoveDir.left,
		["right"] = Unit.MoveDir.right, ["d"] = Unit.MoveDir.right,
	};

	public static void Main(string[] args)
	{
		string mode = args.Length > 0 ? args[0] : "normal";
		// With no seed given, today's date read as a yyyyMMdd number is used, so runs on the same
		// day share a seed; a non-numeric argument makes int.Parse throw.
		int seed = args.Length > 1 ? int.Parse(args[1]) : int.Parse(DateTime.Today.ToString("yyyyMMdd"));
		int depth = args.Length > 2 ? int.Parse(args[2]) : 0;

		GameController gc = Scene.Build(mode, seed, depth);
		// Runs the coroutines started while building the scene to completion, so the first board
		// printed shows the finished spawn.
		EngineLoop.RunUntilIdle();
		// Fetched once; Print reads health from this component after every turn.
		Player player = gc.player.GetComponent<Player>();
		Console.WriteLine($"mode {mode}, seed {seed}, depth {depth}");
		Console.WriteLine("board: P player (lower case: stunned), M melee, A archer, B bomb, R ram, H hook, F flying, K blocker, X mimic, E exit, # wall, ~ lava, ^ v < > spike wall");
		Console.WriteLine(Commands);
		Print(gc, player);

		string line;
		// ReadLine returns null at end of input, which ends the game like quit.
		while ((line = Console.ReadLine()) != null)
		{
			// Surrounding spaces and case are ignored, so " W " plays up.
			line = line.Trim().ToLowerInvariant();
			if (line == "quit")
			{
				break;
			}
			if (!moves.TryGetValue(line, out Unit.MoveDir dir))
			{
				Console.WriteLine(Commands);
				continue;
			}
			// The turn is a coroutine; running the loop until idle lets the player's move and
			// every enemy reaction finish before the board is printed.
			gc.StartCoroutine(gc.CoPlayTurn(dir));
			EngineLoop.RunUntilIdle();
			Print(gc, player);
			// Checked after printing so the board that killed the player is still shown.
			if (gc.IsPlayerDead())
			{
				Console.WriteLine("The player is dead. Game over.");
				break;
			}
		}
	}

	static void Print(GameController gc, Player player)
	{
		var board = new StringBuilder();
		// Row y = 0 is printed first, at the top.
		for (int y = 0; y < gc.gridHeight; y++)
		{
			for (int x = 0; x < gc.gridWidth; x++)
			{
				Tile tile = gc.grid[x, y];
				// A unit hides the exit and the tile, and the exit hides the tile; otherwise the
				// first character of the tile's sprite name is shown.
				board.Append(tile.unit != null ? Letter(tile.unit) : tile == gc.spawnController.exit ? 'E' : tile.sprite.spriteName[0]);
			}
			board.AppendLine();
		}
		UIController ui = gc.uiController;
		var stunned = gc.units.Where(u => u.isStunned).Select(u => $"{u.name} at {u.x},{u.y}").ToList();
		var mimics = gc.units.Where(u => u.unitType == Unit.UnitType.enemyMimic)
			.Select(u => $"{u.name} at {u.x},{u.y} shows {u.animationController.mimicAbilityIcon.spriteName ?? "none"}").ToList();
		Tile exit = gc.spawnController.exit;
		board.Append($"health {player.health} | chain {ui.chainMeterShown} | shield {(ui.shieldShown ? "yes" : "no")} | dash button {(ui.dashButtonShown ? "on" : "off")} | action {ui.activeButton}");
		board.Append($" | stunned: {(stunned.Count == 0 ? "none" : string.Join(", ", stunned))} | mimics: {(mimics.Count == 0 ? "none" : string.Join(", ", mimics))} | exit {exit.x},{exit.y}");
		Console.WriteLine(board);
	}

	static char Letter(Unit unit)
	{
		char letter;
		switch (unit.unitType)
		{
			case Unit.UnitType.player: letter = 'P'; break;
			case Unit.UnitType.enemyMelee: letter = 'M'; break;
			case Unit.UnitType.enemyArcher: letter = 'A'; break;
			case Unit.UnitType.enemyBomb: letter = 'B'; break;
			case Unit.UnitType.enemyRam: letter = 'R'; break;
			case Unit.UnitType.enemyHook: letter = 'H'; break;
			case Unit.UnitType.enemyFlying: letter = 'F'; break;
			case Unit.UnitType.enemyBlocker: letter = 'K'; break;
			case Unit.UnitType.enemyMimic: letter = 'X'; break;
			default: letter = '?'; break;
		}
		// Stunned units print in lower case, so a stunned ram shows 'r'; unknown types show '?'.
		return unit.isStunned ? char.ToLowerInvariant(letter) : letter;
	}
}
