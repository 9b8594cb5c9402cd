/*
 * Lets a ramming enemy find the player along a straight line and charge. CheckIfCanRamPlayer and
 * Attack run the same four-way scan up to ten tiles out, stopping at the grid edge, a wall or, for
 * a unit that cannot fly, lava. The first returns whether the player was seen, the second picks
 * the direction. Attack then starts CoCheckWithHowMuchPowerUnitCanRam, which counts open tiles
 * that way while highlighting them, plays the wind-up, clears the highlights and moves the unit
 * that many tiles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class RamBehavior : MonoBehaviour
{
    private Unit unit;
    private GameController gc;

    #region Set up

    /// <summary>
    /// Caches the unit and game controller that every grid scan reads.
    /// </summary>
    private void Awake()
    {
        unit = GetComponent<Unit>();
        gc = GameController.Instance.GetComponent<GameController>();
    }

    /// <summary>
    /// Removes this component when the pooled object is despawned.
    /// </summary>
    private void OnDespawned()
    {
        Destroy(gameObject.GetComponent<RamBehavior>());
    }

    #endregion

    #region Attack

    /// <summary>
    /// Scans right, left, up and down for i from 1 to 10. A wall, lava for a non-flying unit or the
    /// grid edge sets canCheck false, which ends that line. Other units do not stop it, so the
    /// player counts even behind another unit. E.g. the unit at (1,4), another unit at (3,4) and
    /// the player at (6,4), with no wall or lava between: the right scan finds the player at i = 5.
    /// </summary>
    public bool CheckIfCanRamPlayer()
    {
        bool canRam = false;
        bool canCheck = true;

        //right
        for (int i = 1; i < 11; i++)
        {
            // Once canCheck is false the loop still runs to i = 10 but tests nothing.
            if (unit.x + i < gc.gridWidth && canCheck)
            {
                if (gc.grid[unit.x + i, unit.y].type != Tile.Type.wall && (gc.grid[unit.x + i, unit.y].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x + i, unit.y].unit != null && gc.grid[unit.x + i, unit.y].unit == gc.player)
                    {
                        canRam = true;
                    }
                }
                else
                {
                    canCheck = false;
                }
            }
            else
            {
                canCheck = false;
            }
        }

        // left
        canCheck = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.x - i >= 0 && canCheck)
            {
                if (gc.grid[unit.x - i, unit.y].type != Tile.Type.wall && (gc.grid[unit.x - i, unit.y].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x - i, unit.y].unit != null && gc.grid[unit.x - i, unit.y].unit == gc.player)
                    {
                        canRam = true;
                    }
                }
                else
                {
                    canCheck = false;
                }
            }
            else
            {
                canCheck = false;
            }
        }

        // top
        
        canCheck = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y - i >= 0 && canCheck)
            {
                if (gc.grid[unit.x, unit.y - i].type != Tile.Type.wall && (gc.grid[unit.x, unit.y - i].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x, unit.y - i].unit != null && gc.grid[unit.x, unit.y - i].unit == gc.player)
                    {
                        canRam = true;
                    }
                }
                else
                {
                    canCheck = false;
                }
            }
            else
            {
                canCheck = false;
            }
        }

        // bottom
        
        canCheck = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y + i < gc.gridHeight && canCheck)
            {
                if (gc.grid[unit.x, unit.y + i].type != Tile.Type.wall && (gc.grid[unit.x, unit.y + i].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x, unit.y + i].unit != null && gc.grid[unit.x, unit.y + i].unit == gc.player)
                    {
                        canRam = true;
                    }
                }
                else
                {
                    canCheck = false;
                }
            }
            else
            {
                canCheck = false;
            }
        }

        return canRam;
    }

    /// <summary>
    /// Runs the same scan as CheckIfCanRamPlayer but records the direction of the line holding the
    /// player. attackDir keeps its default of down when no line reaches the player.
    /// </summary>
    public void Attack()
    {
        // find what direction to attack
        bool canCheck = true;
        Unit.MoveDir attackDir = Unit.MoveDir.down;
        //right
        for (int i = 1; i < 11; i++)
        {
            if (unit.x + i < gc.gridWidth && canCheck)
            {
                if (gc.grid[unit.x + i, unit.y].type != Tile.Type.wall && (gc.grid[unit.x + i, unit.y].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x + i, unit.y].unit != null && gc.grid[unit.x + i, unit.y].unit == gc.player)
                    {
                        attackDir = Unit.MoveDir.right;
                    }
                }
                else
                {
                    canCheck = false;
                }
            }
            else
            {
                canCheck = false;
            }
        }

        // left
        canCheck = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.x - i >= 0 && canCheck)
            {
                if (gc.grid[unit.x - i, unit.y].type != Tile.Type.wall && (gc.grid[unit.x - i, unit.y].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x - i, unit.y].unit != null && gc.grid[unit.x - i, unit.y].unit == gc.player)
                    {
                        attackDir = Unit.MoveDir.left;
                    }
                }
                else
                {
                    canCheck = false;
                }
            }
            else
            {
                canCheck = false;
            }
        }
        
        // top
        canCheck = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y - i >= 0 && canCheck)
            {
                if (gc.grid[unit.x, unit.y - i].type != Tile.Type.wall && (gc.grid[unit.x, unit.y - i].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x, unit.y - i].unit != null && gc.grid[unit.x, unit.y - i].unit == gc.player)
                    {
                        attackDir = Unit.MoveDir.up;
                    }
                }
                else
                {
                    canCheck = false;
                }
            }
            else
            {
                canCheck = false;
            }
        }

        // bottom
        canCheck = true;
        for (int i = 1; i < 11; i++)
        {
            if (unit.y + i < gc.gridHeight && canCheck)
            {
                if (gc.grid[unit.x, unit.y + i].type != Tile.Type.wall && (gc.grid[unit.x, unit.y + i].type != Tile.Type.lava || unit.isFlying))
                {
                    if (gc.grid[unit.x, unit.y + i].unit != null && gc.grid[unit.x, unit.y + i].unit == gc.player)
                    {
                        attackDir = Unit.MoveDir.down;
                    }
                }
                else
                {
                    canCheck = false;
                }
            }
            else
            {
                canCheck = false;
            }
        }

        // The charge itself runs as a coroutine, so Attack returns at once.
        StartCoroutine(CoCheckWithHowMuchPowerUnitCanRam(attackDir));
    }

    /// <summary>
    /// Turns the unit only for left and right. power starts at 1 and is the distance of the tile
    /// being tested. Each open tile (floor, or lava for a flying unit) gets a push highlight and
    /// raises power; units on tiles are ignored. The first tile out of bounds or not open ends it,
    /// and the unit moves power - 1 tiles. E.g. at (2,3) ramming right with floor at x = 3 to 5 and
    /// a wall at 6: power reaches 4 and CoMove gets 3.
    /// </summary>
    IEnumerator CoCheckWithHowMuchPowerUnitCanRam(Unit.MoveDir ramDir)
    {
        if (ramDir == Unit.MoveDir.left || ramDir == Unit.MoveDir.right)
        {
            unit.Turn(ramDir.ToString());
        }
        bool canAddPower = true;
        int x = 0;
        int y = 0;
        int power = 1;
        while (canAddPower)
        {
            // Only one axis offset is nonzero, so x * power or y * power reaches the tile power
            // steps away; the switch gives the same result on every pass.
            switch (ramDir)
            {
                case Unit.MoveDir.up:
                    y = -1;
                    break;
                case Unit.MoveDir.down:
                    y = 1;
                    break;
                case Unit.MoveDir.left:
                    x = -1;
                    break;
                case Unit.MoveDir.right:
                    x = 1;
                    break;
            }

            if (unit.x + x * power < gc.gridWidth && unit.x + x * power >= 0 && unit.y + y * power < gc.gridHeight && unit.y + y * power >= 0)
            {
                if (gc.grid[(unit.x + x * power), (unit.y + y * power)].type == Tile.Type.floor ||
                    (gc.grid[(unit.x + x * power), (unit.y + y * power)].type == Tile.Type.lava && unit.isFlying))
                {
                    gc.grid[(unit.x + x * power), (unit.y + y * power)].ToggleSelectionSprite(true, true, Tile.SelectionType.push);
                    power++;
                }
                else
                {
                    // A blocked tile and the grid edge end the same way: pause, mark busy, attack
                    // animation except for enemyMimic, particle and sound, then clear highlights
                    // and move.
                    yield return new WaitForSeconds(0.5f);
                    
                    // Clearing canAddPower ends the while loop only after this pass, once the move
                    // below has started.
                    canAddPower = false;
                    unit.isBusy = true;
                    if (unit.unitType != Unit.UnitType.enemyMimic)
                    {
                        StartCoroutine(unit.animationController.CoChangeEnemyAnimation(
                            AnimationController.EnemyAnimation.attack, 99));
                    }
                    
                    yield return new WaitForSeconds(0.2f);
                    // Spawn particle
                    
                    var leapP = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
                    // The leap particle is parented to the tile anchor at the unit's starting
                    // tile, with an order 25 above GetNextHighestSortingLayer.
                    leapP.transform.parent = gc.tileAnchor.transform;
                    leapP.transform.localPosition = gc.grid[unit.x, unit.y].transform.localPosition;
                    leapP.order = gc.layerManager.GetNextHighestSortingLayer() + 25;
                    leapP.UpdateOrder(0);
                    AudioController.Play("jumpImpact");

                    
                    yield return new WaitForSeconds(0.1f);
                    
                    
                    // clean stuffs
                    foreach (Tile tile in gc.grid)
                    {
                        // Clears every highlighted tile on the grid, not only those this charge
                        // marked.
                        if (tile.isHighlighted)
                        {
                            tile.ToggleSelectionSprite(false);
                        }
                    }

                    // power - 1 is the count of open tiles found; if the first tile is already
                    // blocked, that is 0.
                    StartCoroutine(unit.moveUnit.CoMove(ramDir, power - 1, 99));
                }
            }
            else
            {
                // Grid edge reached before any blocked tile; same ending as the blocked case.
                yield return new WaitForSeconds(0.5f);
                canAddPower = false;
                unit.isBusy = true;
                if (unit.unitType != Unit.UnitType.enemyMimic)
                {
                    StartCoroutine(unit.animationController.CoChangeEnemyAnimation(
                        AnimationController.EnemyAnimation.attack, 99));
                }
                    
                yield return new WaitForSeconds(0.2f);
                
                // Spawn particle
                    
                var leapP = PoolManager.Pools["Pool"].Spawn("leapParticle").GetComponent<SortingLayerExposed>();
                leapP.transform.parent = gc.tileAnchor.transform;
                leapP.transform.localPosition = gc.grid[unit.x, unit.y].transform.localPosition;
                leapP.order = gc.layerManager.GetNextHighestSortingLayer() + 25;
                leapP.UpdateOrder(0);
                AudioController.Play("jumpImpact");

                    
                yield return new WaitForSeconds(0.1f);
                
                
                
                // clean stuffs
                foreach (Tile tile in gc.grid)
                {
                    if (tile.isHighlighted)
                    {
                        tile.ToggleSelectionSprite(false);
                    }
                }

                // Moves as many tiles as were highlighted.
                StartCoroutine(unit.moveUnit.CoMove(ramDir, power - 1, 99));
            }
        }
    }

    #endregion

}
