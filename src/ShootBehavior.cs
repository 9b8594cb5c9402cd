/*
 * Lets a grid enemy shoot the player along a straight row or column. CheckIfCanShootPlayer and
 * Attack walk the same four rays of up to ten tiles from the unit's cell in gc.grid. A ray stops
 * at the grid edge, a wall tile or an obstacle unit. If a ray finds the player, Attack starts
 * CoShootProjectile; otherwise it starts the AI coroutine that moves toward the player.
 * CoShootProjectile marks the firing line, plays the attack, flies a pooled projectile tile by
 * tile, takes one health from the player and clears unit.isBusy.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using DG.Tweening;
using System.Collections.Generic;

public class ShootBehavior : MonoBehaviour {

	Unit unit;
	AI ai;
	GameController gc;

	/// <summary>
	/// Caches the sibling Unit and AI and the GameController, whose grid, player and sizes every
	/// method below reads.
	/// </summary>
	void Awake(){
		unit = GetComponent<Unit> ();
		ai = GetComponent<AI> ();
		gc = GameController.Instance.GetComponent<GameController>();
	}

	/// <summary>
	/// The component destroys itself when its pooled object is despawned, so a later spawn of the
	/// same object starts without it.
	/// </summary>
	void OnDespawned(){
		Destroy (gameObject.GetComponent<ShootBehavior> ());
	}

	/// <summary>
	/// True when the player is within ten tiles in a straight line. Once a ray's valid flag is
	/// cleared by the edge, a wall or an obstacle unit, the rest of that ray is skipped. Units that
	/// are not obstacles do not block, and finding the player does not end the ray.
	/// </summary>
	public bool CheckIfCanShootPlayer(){
		bool canAttack = false;
		
		bool valid = true;
		// x runs 1 to 10, so the unit's own tile is skipped. For example, a unit at x 3 on a grid
		// 6 wide checks x 4 and 5, then the edge clears valid.
		for (int x = 1; x < 11; x ++){
			if (unit.x + x < gc.gridWidth && valid == true){
				if (gc.grid[unit.x + x, unit.y].type != Tile.Type.wall){
					if (gc.grid[unit.x + x, unit.y].unit != null){
						if (gc.grid[unit.x + x, unit.y].unit == gc.player ){
							canAttack = true;
						} else {
							if (gc.grid[unit.x + x,unit.y].unit.isObstacle == true){
								valid = false;
                            }
						}
					}
					
				} else {
					valid = false;
				}
			} else {
				valid = false;
			}
			
		}
		
		// valid is reset before each direction so a block on one ray does not cut off the next.
		valid = true;
		for (int x = 1; x < 11; x ++){
			if (unit.x - x  >= 0 && valid == true){
				if (gc.grid[unit.x - x,unit.y].type != Tile.Type.wall){
					if (gc.grid[unit.x - x,unit.y].unit != null){
                        if (gc.grid[unit.x - x, unit.y].unit == gc.player) {
                            canAttack = true;
                        } else {
							if (gc.grid[unit.x - x, unit.y].unit.isObstacle == true){
								valid = false;
                            }
						}
					}
				} else {
					valid = false;
				}
				
			} else {
				valid = false;
			}
			
		}
		
		valid = true;
		for (int x = 1; x < 11; x ++){
			if (unit.y - x >= 0 && valid == true){
				if (gc.grid[unit.x,unit.y - x].type != Tile.Type.wall){
					if (gc.grid[unit.x,unit.y - x].unit != null){
                        if (gc.grid[unit.x, unit.y - x].unit == gc.player) {
                            canAttack = true;
                        } else {
							if (gc.grid[unit.x, unit.y - x].unit.isObstacle == true){
								valid = false;
                            }
						}
					}
				} else {
					valid = false;
				}
				
			} else {
				valid = false;
			}
			
		}
		valid = true;
		for (int x = 1; x < 11; x ++){
			
			if (unit.y + x  < gc.gridHeight && valid == true){
				if (gc.grid[unit.x,unit.y + x].type != Tile.Type.wall){
					if (gc.grid[unit.x,unit.y + x].unit != null){
                        if (gc.grid[unit.x, unit.y + x].unit == gc.player) {
                            canAttack = true;
                        } else {
							if (gc.grid[unit.x, unit.y + x].unit.isObstacle == true){
								valid = false;
                            }
						}
					}
				} else {
					valid = false;
				}
				
			} else {
				valid = false;
			}
			
		}
		return canAttack;
	}

	/// <summary>
	/// Repeats the four-ray scan and records which ray saw the player. Rays run right, left, up (y
	/// minus one), then down, so when several rays see the player the last one wins. The starting
	/// value of down is only used once a ray has set it.
	/// </summary>
	public void Attack(){

		bool canAttack = false;
		
		bool valid = true;
		Unit.MoveDir shootDir = Unit.MoveDir.down;


		for (int x = 1; x < 11; x ++){
			if (unit.x + x < gc.gridWidth && valid == true){
				if (gc.grid[unit.x + x, unit.y].type != Tile.Type.wall){
					if (gc.grid[unit.x + x, unit.y].unit != null){
                        if (gc.grid[unit.x + x, unit.y].unit == gc.player) {
                            canAttack = true;
							shootDir = Unit.MoveDir.right;
                        } else {
							if (gc.grid[unit.x + x,unit.y].unit.isObstacle == true){
								valid = false;
                            }
						}
					}
					
				} else {
					valid = false;
				}
			} else {
				valid = false;
			}
			
		}
		
		valid = true;
		for (int x = 1; x < 11; x ++){
			if (unit.x - x  >= 0 && valid == true){
				if (gc.grid[unit.x - x,unit.y].type != Tile.Type.wall){
					if (gc.grid[unit.x - x,unit.y].unit != null){
                        if (gc.grid[unit.x - x, unit.y].unit == gc.player) {
                            canAttack = true;
							shootDir = Unit.MoveDir.left;
                        } else {
							if (gc.grid[unit.x - x, unit.y].unit.isObstacle == true){
								valid = false;
                            }
						}
					}
				} else {
					valid = false;
				}
				
			} else {
				valid = false;
			}
			
		}
		
		valid = true;
		for (int x = 1; x < 11; x ++){
			if (unit.y - x >= 0 && valid == true){
				if (gc.grid[unit.x,unit.y - x].type != Tile.Type.wall){
					if (gc.grid[unit.x,unit.y - x].unit != null){
                        if (gc.grid[unit.x, unit.y - x].unit == gc.player) {
                            canAttack = true;
							shootDir = Unit.MoveDir.up;
                        } else {
							if (gc.grid[unit.x, unit.y - x].unit.isObstacle == true){
								valid = false;
                            }
						}
					}
				} else {
					valid = false;
				}
				
			} else {
				valid = false;
			}
			
		}
		valid = true;
		for (int x = 1; x < 11; x ++){
			
			if (unit.y + x  < gc.gridHeight && valid == true){
				if (gc.grid[unit.x,unit.y + x].type != Tile.Type.wall){
					if (gc.grid[unit.x,unit.y + x].unit != null){
                        if (gc.grid[unit.x, unit.y + x].unit == gc.player) {
                            canAttack = true;
							shootDir = Unit.MoveDir.down;
                        } else {
							if (gc.grid[unit.x, unit.y + x].unit.isObstacle == true){
								valid = false;
                            }
						}
					}
				} else {
					valid = false;
				}
				
			} else {
				valid = false;
			}
			
		}
		
		if (canAttack == false){
			
			StartCoroutine(ai.CoMoveTo (gc.player));
		} else {
			StartCoroutine(CoShootProjectile (shootDir));
			
		}
	}

	/// <summary>
	/// Faces the player on the x axis only; when x is equal, as in a vertical shot, the current
	/// facing is kept.
	/// </summary>
	IEnumerator CoShootProjectile(Unit.MoveDir shootDir){

		if (gc.player.x > unit.x){
			unit.Turn ("right");
		} else if (gc.player.x < unit.x){
			unit.Turn ("left");
		}
		
		bool canAddPower = true;
		int x = 0;
		int y = 0;
		int power = 1;
		// Marks an arrow on each tile from distance 1 outward until the next tile is off the grid
		// or holds the player. That last tile is marked too, then the loop waits 0.5 s. Shooting
		// down from (2,5) at a player on (2,8) marks (2,6), (2,7) and (2,8).
		while (canAddPower == true){
			switch(shootDir){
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
			
			// Walls and obstacles are not tested here; this walk relies on the scan in Attack
			// having found a clear line.
			if (unit.x + x * power < gc.gridWidth && unit.x + x * power >= 0 && unit.y + y * power < gc.gridHeight && unit.y + y * power >= 0 && gc.grid[unit.x + x * power, unit.y + y * power].unit != gc.player){
				gc.grid[unit.x + x * power, unit.y +y * power].ToggleSelectionSprite (true, true, Tile.SelectionType.arrow);
				
				power ++;
			} else {
				gc.grid[unit.x + x * power,unit.y +y * power].ToggleSelectionSprite (true, true, Tile.SelectionType.arrow);
				yield return new WaitForSeconds (0.5f);
				canAddPower = false;
			}
			
		}
		
		StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.attack,99));
		
		AudioController.Play ("arrowShoot");
		
		yield return new WaitForSeconds (0.65f);
		
		gc.Shake(10f,0.2f);
		
		// Every highlighted tile on the grid is cleared, not only those on the firing line.
		foreach (Tile tile in gc.grid){
			if (tile.isHighlighted == true){
				tile.ToggleSelectionSprite (false,false, Tile.SelectionType.empty);
			}
		}
		
		bool canFly = true;
		x =0;
		y = 0;
		int dist = 1;
		// The projectile is a pooled Unit drawn 25 sorting orders above the current highest, so it
		// appears over the units.
		Unit projectile = PoolManager.Pools["Pool"].Spawn("Unit").GetComponent<Unit>();
		projectile.transform.parent = gc.unitAnchor;
		projectile.sprite.SortingOrder = gc.layerManager.GetNextHighestSortingLayer() + 25;
		projectile.sprite.SetSprite ("projectile");
        projectile.sprite.color = new Color(1, 1, 1, 1);
		projectile.transform.localScale = Vector3.one;
		bool isSpawned = false;
		// Each pass tweens the projectile one tile further over 0.2 s and waits for it. Vertical
		// shots use the up sprite, flipped for down; horizontal shots flip X for right.
		while (canFly == true){
			switch(shootDir){
			case Unit.MoveDir.up:
				projectile.sprite.SetSprite ("projectileUp");
				projectile.sprite.FlipY = false;
				y = -1;
				break;
			case Unit.MoveDir.down:
				projectile.sprite.SetSprite ("projectileUp");
				projectile.sprite.FlipY = true;
				y = 1;
				break;
			case Unit.MoveDir.left:
				projectile.sprite.FlipX = false;
				x = -1;
				break;
			case Unit.MoveDir.right:
				projectile.sprite.FlipX = true;
				x = 1;
				break;	
				
			}
			
			// Only the first pass puts the projectile straight onto the tile next to the shooter.
			if (isSpawned == false){
				isSpawned = true;
				projectile.transform.localPosition = new Vector3 (gc.gridXPos[unit.x + x * dist],gc.gridYPos[unit.y + y * dist] + gc.unitTileOffset, 0);
			}
			if (unit.x + x * dist < gc.gridWidth && unit.x + x * dist >= 0 && unit.y + y * dist < gc.gridHeight && unit.y + y * dist >= 0 && gc.grid[unit.x + x * dist, unit.y + y * dist].unit != gc.player){
				AudioController.Play("flyingMove");
				AudioController.Play("debris");
				projectile.transform.DOLocalMove(new Vector3 (gc.gridXPos[unit.x + x * dist],gc.gridYPos[unit.y + y * dist] + gc.unitTileOffset, 0), 0.2f).SetEase (Ease.InOutSine);
				dist ++;
				
				yield return new WaitForSeconds (0.2f);
			} else {
				
				// At the player's tile the projectile despawns without moving onto it. The player
				// then loses one health, and the shooter is freed and set to idle. With the player
				// three tiles away, the tweens target tiles 1 and 2 before the hit.
				PoolManager.Pools["Pool"].Despawn(projectile.transform, PoolManager.Pools["Pool"].transform);
				gc.player.GetComponent<Player>().RemoveHealth(1,unit);
				
				canFly = false;
				unit.isBusy = false;
				StartCoroutine(unit.animationController.CoChangeEnemyAnimation(AnimationController.EnemyAnimation.idle, 99));
				
			}
		}
	}
}
