/*
 * Resolves one unit shoving another on the grid and the chain reactions that follow. CoPushUnit
 * plays impact effects, then asks the target's PushUnit, through CoCheckIfUnitIsPushable, whether
 * the row of units in the push direction can move. That check walks the row, starting the same
 * coroutine on each next unit. It writes its reply into the asking unit's canBePushed and
 * waitingFoResponse and into its PushUnit's lastUnitInPushChain and lastUnitBeforeBlocker.
 * CoPushUnit polls those fields, then either moves both units and updates the grid, or handles the
 * blocked case with stuns, a dashing unit's shield pickup and lava deaths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PushUnit : MonoBehaviour
{

    // -------------- References ------------- //

    private GameController GC;

    /// <summary>
    /// The Unit on the same object; in CoCheckIfUnitIsPushable it is the unit being checked,
    /// because each check runs on the pushed unit's own PushUnit.
    /// </summary>
    private Unit unit;
    /// <summary>
    /// Written by CoCheckIfUnitIsPushable on the asking unit's PushUnit: the last unit in the row
    /// that could not move, because it reached the grid edge or a wall, or is itself an unstunned
    /// blocker. Read in CoPushUnit's blocked branch to decide whom to stun.
    /// </summary>
    public Unit lastUnitInPushChain;
    /// <summary>
    /// Set only when an unstunned unit with canBlock stops the chain: the unit that would have
    /// pushed that blocker. It is stunned instead of the blocker when lastUnitInPushChain can block
    /// and is not stunned.
    /// </summary>
    public Unit lastUnitBeforeBlocker;

    /// <summary>
    /// Removes this component when the pooled object is despawned, together with its stored chain
    /// references.
    /// </summary>
    private void OnDespawned()
    {
        Destroy(gameObject.GetComponent<PushUnit>());
    }

    /// <summary>
    /// Caches the game controller and this object's Unit; both coroutines read them, so Awake must
    /// have run before either starts.
    /// </summary>
    private void Awake()
    {
        GC = GameController.Instance.GetComponent<GameController>();
        unit = GetComponent<Unit>();
    }

    /// <summary>
    /// Runs one push of unitToPush in dir by pushingUnit. pushPower is the tile count handed to the
    /// pushed unit's move. startingPower is compared with pushPower only in the blocked branch,
    /// where chain stuns apply only when the two differ. Nothing on the grid changes until the
    /// pushability reply arrives.
    /// </summary>
    public IEnumerator CoPushUnit(Unit.MoveDir dir, Unit pushingUnit, Unit unitToPush, int pushPower, int startingPower)
    {
        // A shield hitting a unit stuns it at impact, unless it is already stunned, and fills the
        // chain meter, whatever the chain check decides later.
        if (pushingUnit.unitType == Unit.UnitType.shield)
        {
            AudioController.Play("shieldImpact");
            if (!unitToPush.isStunned)
            {
                unitToPush.StartCoroutine(unitToPush.stunUnit.CoToggleStun(unitToPush, true));
            }

            GC.AddChainMeter(false, unitToPush.transform.position);
        }

        // The impact sound and animation depend on whether the pusher is a player holding a
        // shield.
        if (pushingUnit.unitType == Unit.UnitType.player && pushingUnit.hasShield)
        {
            AudioController.Play("shieldImpact");
            GC.player.StartCoroutine(GC.player.GetComponent<AnimationController>().CoChangePlayerAnimation(AnimationController.PlayerAnimation.shield, 21));
        }
        else
        {
            AudioController.Play("pushImpact");
        }

        GC.Shake(10f, 0.2f);

        // Reset the reply fields before asking, so the loop below waits for a fresh answer; the
        // check writes canBePushed and clears waitingFoResponse on pushingUnit, the unit that
        // asked, and the loop polls once per frame until then.
        pushingUnit.waitingFoResponse = true;
        pushingUnit.canBePushed = false;
        unitToPush.StartCoroutine(unitToPush.pushUnit.CoCheckIfUnitIsPushable(dir, unitToPush, unit, pushingUnit));
        while (pushingUnit.waitingFoResponse)
        {
            yield return null;
        }

        // A dashing pusher never takes this path, even when the row can move; it goes to the
        // blocked branch, where a shield target becomes a pickup.
        if (pushingUnit.canBePushed && !pushingUnit.isDashing)
        {
            //Pushing unit moves too
            if (pushingUnit.unitType == Unit.UnitType.player)
            {
                GC.AddChainMeter(false, unitToPush.transform.position);
            }

            GC.StartCoroutine(GC.CoShake(8f, 0.2f));
            if (pushingUnit.unitType == Unit.UnitType.shield && !unitToPush.isStunned)
            {
                unitToPush.StartCoroutine(unitToPush.stunUnit.CoToggleStun(unitToPush, true));
            }

            // Looks one tile past unitToPush in dir (up is y - 1, down is y + 1) for a spike wall
            // whose spikes face it; e.g. pushing up a unit at (4,3) checks (4,2) for
            // hasSpikesBottom. Used only for the bomb case below.
            bool nextTileIsSpikeWall = false;
            switch (dir)
            {
                case Unit.MoveDir.up:
                    if (unitToPush.y - 1 >= 0 && GC.grid[unitToPush.x, unitToPush.y - 1].isSpikeWall && GC.grid[unitToPush.x, unitToPush.y - 1].GetComponent<SpikeWall>().hasSpikesBottom)
                    {
                        nextTileIsSpikeWall = true;
                    }
                    break;
                case Unit.MoveDir.down:
                    if (unitToPush.y + 1 < GC.gridHeight && GC.grid[unitToPush.x, unitToPush.y + 1].isSpikeWall && GC.grid[unitToPush.x, unitToPush.y + 1].GetComponent<SpikeWall>().hasSpikesTop)
                    {
                        nextTileIsSpikeWall = true;
                    }
                    break;
                case Unit.MoveDir.left:
                    if (unitToPush.x - 1 >= 0 && GC.grid[unitToPush.x - 1, unitToPush.y].isSpikeWall && GC.grid[unitToPush.x - 1, unitToPush.y].GetComponent<SpikeWall>().hasSpikesRight)
                    {
                        nextTileIsSpikeWall = true;
                    }
                    break;
                case Unit.MoveDir.right:
                    if (unitToPush.x + 1 < GC.gridWidth && GC.grid[unitToPush.x + 1, unitToPush.y].isSpikeWall && GC.grid[unitToPush.x + 1, unitToPush.y].GetComponent<SpikeWall>().hasSpikesLeft)
                    {
                        nextTileIsSpikeWall = true;
                    }
                    break;
            }


            // The pusher takes the tile the pushed unit stands on now, read before the pushed unit
            // starts moving.
            int newXForPushingUnit = unitToPush.x;
            int newYForPushingUnit = unitToPush.y;
            // CoMoveTo is only started here; the pusher's grid bookkeeping waits until after the
            // bomb case below.
            GC.StartCoroutine(GC.CoMoveTo(pushingUnit, newXForPushingUnit, newYForPushingUnit));
            // Marked busy before its move starts, so the isBusy waits below cannot pass before the
            // move has begun.
            unitToPush.isBusy = true;
            // A shield pusher calls Move directly, while other pushers start CoMove as a coroutine
            // on the pushed unit; both get pushPower and 99.
            if (pushingUnit.unitType == Unit.UnitType.shield)
            {
                unitToPush.moveUnit.Move(dir, pushPower, 99);
            }
            else
            {
                unitToPush.StartCoroutine(unitToPush.moveUnit.CoMove(dir, pushPower, 99));
            }

            // A shield pusher stops counting as flying and goes back to its plain shield sprite
            // once the push lands.
            if (pushingUnit.unitType == Unit.UnitType.shield)
            {
                pushingUnit.isFlying = false;
                pushingUnit.sprite.SetSprite("shield");
            }


            // Stays true unless the bomb case below finds the pusher no longer spawned in the
            // pool; then the pusher's grid update and release are skipped.
            bool canContinue = true;
            //Check if unity was pushed into spike wall and died
            if (unitToPush.unitType == Unit.UnitType.bomb && nextTileIsSpikeWall)
            {
                // Waits for the bomb's move to finish before testing whether the pusher is still
                // spawned.
                while (unitToPush.isBusy)
                {
                    yield return null;
                }

                if (!PathologicalGames.PoolManager.Pools["Pool"].IsSpawned(pushingUnit.transform))
                {
                    canContinue = false;
                }
            }

            if (canContinue)
            {
                // Clear the old tile and claim the new one before x and y are overwritten, since
                // the old coordinates are read here.
                GC.grid[pushingUnit.x, pushingUnit.y].unit = null;
                GC.grid[newXForPushingUnit, newYForPushingUnit].unit = pushingUnit;
                pushingUnit.x = newXForPushingUnit;
                pushingUnit.y = newYForPushingUnit;

                // The flying test reads the tile's unit, which is now the pusher, so a non-flying
                // pusher that lands on lava is killed.
                if (GC.grid[pushingUnit.x, pushingUnit.y].type == Tile.Type.lava && !GC.grid[pushingUnit.x, pushingUnit.y].unit.isFlying)
                {
                    GC.StartCoroutine(GC.CoKillUnit(pushingUnit, Unit.DeathType.lava));
                }
                else
                {
                    // Otherwise the pusher stays busy until the pushed unit finishes its move.
                    while (unitToPush.isBusy)
                    {
                        yield return null;
                    }

                    pushingUnit.isBusy = false;
                }
            }
        }
        else
        {
            // Blocked branch: the row could not move, or the pusher is dashing.
            bool shieldPickup = false;
            // A dashing pusher that runs into a shield picks it up. It moves onto the shield's
            // tile and takes its grid slot and coordinates, and the shield unit is removed from
            // GC.units and despawned.
            if (unitToPush.unitType == Unit.UnitType.shield && pushingUnit.isDashing)
            {
                AudioController.Play("shieldPickup");
                GC.StartCoroutine(GC.CoMoveTo(pushingUnit, unitToPush.x, unitToPush.y));
                // Grid ownership changes only after this 0.2 second wait into the move.
                yield return new WaitForSeconds(0.2f);
                GC.grid[pushingUnit.x, pushingUnit.y].unit = null;
                GC.grid[unitToPush.x, unitToPush.y].unit = pushingUnit;
                pushingUnit.x = unitToPush.x;
                pushingUnit.y = unitToPush.y;
                shieldPickup = true;
                pushingUnit.hasShield = true;
                pushingUnit.isDashing = false;
                GC.units.Remove(unitToPush);
                PathologicalGames.PoolManager.Pools["Pool"].Despawn(unitToPush.transform, PathologicalGames.PoolManager.Pools["Pool"].transform);
                // The pickup ends the dash action and resets the player's animation and action
                // buttons; these calls go through GC.player, not pushingUnit.
                GC.activeAction = GameController.ActiveAction.idle;
                GC.player.StartCoroutine(GC.player.animationController.CoChangePlayerAnimation(AnimationController.PlayerAnimation.idle,
                    99));

                GC.AddChainMeter(false, GC.player.transform.position);
                GC.uiController.ToggleDashButton(false);
                GC.uiController.UpdateButtonUI();
                GC.uiController.ToggleActiveButton();
            }

            // A blocked shield still stops flying and stuns the unit it hit.
            if (pushingUnit.unitType == Unit.UnitType.shield)
            {
                pushingUnit.isFlying = false;
                pushingUnit.sprite.SetSprite("shield");
                if (!unitToPush.isStunned)
                {
                    unitToPush.StartCoroutine(unitToPush.stunUnit.CoToggleStun(unitToPush, true));
                }
            }
            else if (!shieldPickup)
            {
                // An unstunned blocker turns the stun back onto the pusher.
                if (unitToPush.canBlock && !unitToPush.isStunned)
                {
                    pushingUnit.StartCoroutine(pushingUnit.stunUnit.CoToggleStun(pushingUnit, true));
                }
                else if (!unitToPush.isStunned && pushPower != startingPower)
                {

                    // Reached only when the target is not stunned and pushPower differs from
                    // startingPower. A player stuns the chain only while holding a shield, and
                    // adds chain meter; other pushers always do. The chain's end is stunned if it
                    // cannot block; if it is an unstunned blocker, the unit before it is stunned
                    // instead. E.g. row A, B with B an unstunned blocker: the check set
                    // lastUnitInPushChain = B and lastUnitBeforeBlocker = A, so A is stunned.
                    if (pushingUnit.unitType == Unit.UnitType.player)
                    {
                        if (pushingUnit.hasShield)
                        {
                            GC.AddChainMeter(false, GC.player.transform.position);

                            if (!lastUnitInPushChain.canBlock)
                            {
                                lastUnitInPushChain.StartCoroutine(lastUnitInPushChain.stunUnit.CoToggleStun(lastUnitInPushChain, true));
                            }
                            else if (!lastUnitInPushChain.isStunned)
                            {
                                lastUnitBeforeBlocker.StartCoroutine(lastUnitBeforeBlocker.stunUnit.CoToggleStun(lastUnitBeforeBlocker, true));
                            }
                        }
                    }

                    else if (!lastUnitInPushChain.canBlock)
                    {
                        lastUnitInPushChain.StartCoroutine(lastUnitInPushChain.stunUnit.CoToggleStun(lastUnitInPushChain, true));
                    }
                    else if (!lastUnitInPushChain.isStunned)
                    {
                        lastUnitBeforeBlocker.StartCoroutine(lastUnitBeforeBlocker.stunUnit.CoToggleStun(lastUnitBeforeBlocker, true));
                    }
                }
            }

            // In the blocked case neither unit has moved, so lava is tested on their current
            // tiles; the flying test reads whichever unit the grid stores on that tile.
            if (GC.grid[unitToPush.x, unitToPush.y].type == Tile.Type.lava && !GC.grid[unitToPush.x, unitToPush.y].unit.isFlying)
            {
                //If pushed unit's tile is lava - kill unit
                GC.StartCoroutine(GC.CoKillUnit(unitToPush, Unit.DeathType.lava));

                // After starting the kill, waits until the pushed unit is no longer busy before
                // releasing the pusher.
                while (unitToPush.isBusy)
                {
                    yield return null;
                }

                pushingUnit.isBusy = false;
            }
            else if (GC.grid[pushingUnit.x, pushingUnit.y].type == Tile.Type.lava && !GC.grid[pushingUnit.x, pushingUnit.y].unit.isFlying)
            {
                // if pusher tile is lava - kill unit
                GC.StartCoroutine(GC.CoKillUnit(pushingUnit, Unit.DeathType.lava));
            }
            else
            {
                // Normal blocked ending: release the pusher once the pushed unit is idle.
                while (unitToPush.isBusy)
                {
                    yield return null;
                }

                pushingUnit.isBusy = false;
            }
        }

    }

    /// <summary>
    /// This is used to check if unit can be pushed or not - automatically calls itself untill the answer is given if needed. Answer can be only pushable or not.
    /// </summary>
    public IEnumerator CoCheckIfUnitIsPushable(Unit.MoveDir pushDir, Unit unitWhoShouldBePushed, Unit pushingUnit, Unit unitWhoAsked)
    {
        // find what tile are we checking
        int xToCheck = 0;
        // Coordinates of the tile just past unitWhoShouldBePushed in pushDir. They stay 0 when
        // that tile is off the grid, but canBePushed is then false and they are never read.
        int yToCheck = 0;
        bool canBePushed = true;
        // Past the grid edge the reply is no at once, and the edge unit is recorded as the chain's
        // end.
        switch (pushDir)
        {
            case Unit.MoveDir.up:
                if (unitWhoShouldBePushed.y - 1 >= 0)
                {
                    xToCheck = unitWhoShouldBePushed.x;
                    yToCheck = unitWhoShouldBePushed.y - 1;
                }
                else
                {
                    canBePushed = false;
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingFoResponse = false;
                }

                break;
            case Unit.MoveDir.down:
                if (unitWhoShouldBePushed.y + 1 < GC.gridHeight)
                {
                    xToCheck = unitWhoShouldBePushed.x;
                    yToCheck = unitWhoShouldBePushed.y + 1;
                }
                else
                {
                    canBePushed = false;
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingFoResponse = false;
                }

                break;
            case Unit.MoveDir.left:
                if (unitWhoShouldBePushed.x - 1 >= 0)
                {
                    xToCheck = unitWhoShouldBePushed.x - 1;
                    yToCheck = unitWhoShouldBePushed.y;
                }
                else
                {
                    canBePushed = false;
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingFoResponse = false;
                }

                break;
            case Unit.MoveDir.right:
                if (unitWhoShouldBePushed.x + 1 < GC.gridWidth)
                {
                    xToCheck = unitWhoShouldBePushed.x + 1;
                    yToCheck = unitWhoShouldBePushed.y;
                }
                else
                {
                    canBePushed = false;
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingFoResponse = false;
                }

                break;
        }

        // An unstunned blocker refuses whatever lies behind it. This runs after the edge test, so
        // at an edge it rewrites the same reply and also records pushingUnit, the unit that would
        // have pushed it, as lastUnitBeforeBlocker.
        if (unitWhoShouldBePushed.canBlock && !unitWhoShouldBePushed.isStunned)
        {
            canBePushed = false;
            unitWhoAsked.pushUnit.lastUnitBeforeBlocker = pushingUnit;
            unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
            unitWhoAsked.canBePushed = false;
            unitWhoAsked.waitingFoResponse = false;
        }

        if (canBePushed)
        {
            // check if tile we are checking for can be pushed
            if (GC.grid[xToCheck, yToCheck].unit != null)
            {
                // unit is unitWhoShouldBePushed here; a shield with the player directly behind it
                // answers yes without checking the player.
                if (unit.unitType == Unit.UnitType.shield && GC.grid[xToCheck, yToCheck].unit == GC.player)
                {
                    unitWhoAsked.canBePushed = true;
                    unitWhoAsked.waitingFoResponse = false;
                }
                else
                {
                    // Otherwise the question passes down the row: the next unit runs the same
                    // check, with this unit as its pusher and the original asker unchanged, so the
                    // unit that ends the chain replies straight to unitWhoAsked. E.g. pushing
                    // right a row at (3,5) and (4,5) against a plain wall at (5,5): the check on
                    // (4,5) records it as lastUnitInPushChain and answers no.
                    GC.grid[xToCheck, yToCheck].unit.StartCoroutine(GC.grid[xToCheck, yToCheck].unit.pushUnit.CoCheckIfUnitIsPushable(pushDir,
                        GC.grid[xToCheck, yToCheck].unit, unit, unitWhoAsked));
                }
            }
            else if (GC.grid[xToCheck, yToCheck].type == Tile.Type.wall)
            {
                // A wall lets the unit through only if it is a spike wall whose spikes face the
                // incoming unit, on the side opposite to pushDir.
                if (GC.grid[xToCheck, yToCheck].isSpikeWall)
                {
                    SpikeWall spikeWall = GC.grid[xToCheck, yToCheck].GetComponent<SpikeWall>();
                    switch (pushDir)
                    {
                        case Unit.MoveDir.up:
                            if (spikeWall.hasSpikesBottom)
                            {
                                unitWhoAsked.canBePushed = true;
                            }
                            else
                            {
                                unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                                unitWhoAsked.canBePushed = false;
                            }

                            break;
                        case Unit.MoveDir.down:
                            if (spikeWall.hasSpikesTop)
                            {
                                unitWhoAsked.canBePushed = true;
                            }
                            else
                            {
                                unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                                unitWhoAsked.canBePushed = false;
                            }

                            break;
                        case Unit.MoveDir.left:
                            if (spikeWall.hasSpikesRight)
                            {
                                unitWhoAsked.canBePushed = true;
                            }
                            else
                            {
                                unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                                unitWhoAsked.canBePushed = false;
                            }

                            break;
                        case Unit.MoveDir.right:
                            if (spikeWall.hasSpikesLeft)
                            {
                                unitWhoAsked.canBePushed = true;
                            }
                            else
                            {
                                unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                                unitWhoAsked.canBePushed = false;
                            }

                            break;
                    }

                    // Every spike-wall case ends the wait, with yes or no.
                    unitWhoAsked.waitingFoResponse = false;
                }
                else
                {
                    unitWhoAsked.pushUnit.lastUnitInPushChain = unitWhoShouldBePushed;
                    unitWhoAsked.canBePushed = false;
                    unitWhoAsked.waitingFoResponse = false;
                }
            }
            // In this case tile we are checking for can be pushed
            else
            {
                // Lava tiles also count here, as long as no unit stands on them.
                unitWhoAsked.canBePushed = true;
                unitWhoAsked.waitingFoResponse = false;
            }
        }
        else
        {
            // Only a unit refused by the edge or blocker test clears its own isBusy; a refusal
            // from a wall further on leaves this local true.
            unitWhoShouldBePushed.isBusy = false;
        }

        // The single yield comes after the reply has been written or passed on.
        yield return null;
    }

}
