/*
 * Handles the player's collisions. Directional detectors report hits through CollisionEnter, which
 * handles currency pickups at once and queues every other hit in collisionInfoStack. A caller then
 * runs SortCollisionStack, which ranks the queue by hit direction and player state, and
 * ResolveFirstCollision, which acts on the top entry only and clears the rest. Resolution chooses
 * rush-through, stagger, death, bump or bounce from the obstacle's collision properties and the
 * hit direction, and uses ResovleByBoundsThreshold to test how far the detector sits past an
 * obstacle edge. The class also toggles and scales the detector colliders, and in LateUpdate it
 * moves the mesh toward a target while bearFlying is set.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class PlayerCharacter : MonoBehaviour, ICollisionListener, IComparer<CollisionInfo> {

	public const string hardColliderTag = "HardCollider";
	public const string bounceColliderTag = "BounceCollider";

    public Transform colliders;

    public CollisionDetector forwardCollider;
	public CollisionDetector backwardCollider;
	public CollisionDetector leftCollider;
	public CollisionDetector rightCollider;
	public CollisionDetector downCollider;

    public CollisionDetector rushPowerupCollider;

	public Animator playerAnimator;
    public Animator playerRushAnimator;

	/// <summary>
	/// Hits pile up here between resolves, and ResolveFirstCollision clears the whole list, so only
	/// index 0 ever gets handled.
	/// </summary>
	public List<CollisionInfo> collisionInfoStack = new List<CollisionInfo>();

    public bool bearFlying;
    /// <summary>
    /// Copied from the controller in SortCollisionStack so that every comparison in one sort uses
    /// the same fall speed.
    /// </summary>
    public float deltaFallSpeed;
    public Transform TrownBearDestination;

    #region Resolvers

    // Stack related functionality
    public void SortCollisionStack() {
        // This must be set before Sort, because Compare reads it to widen the airborne threshold.
        deltaFallSpeed = PlayerController.instance.currentFallSpeed;
		collisionInfoStack.Sort(Compare);
	}

    /// <summary>
    /// A negative result puts left first. In the air, a DOWN hit goes after a side hit unless its
    /// detector is past the obstacle's UP-side edge, with the threshold widened by the fall speed.
    /// On the ground while moving left or right, the order is: a FORWARD hit past that side's edge,
    /// then hits on that side, then BACKWARDS, then the rest. With no side flag, FORWARD hits go
    /// first. List.Sort is unstable, so pairs that return 0 may swap.
    /// </summary>
    public int Compare(CollisionInfo left, CollisionInfo right) {
		if((PlayerController.state & PlayerState.GROUNDED) != PlayerState.GROUNDED) {
		    if(left.direction == Direction.DOWN && right.direction != Direction.DOWN) {
		        if(ResovleByBoundsThreshold(left, Direction.UP, deltaFallSpeed + GameManager.gameConfig.levelConfig.collisionBorderThreshold)) {
		            return -1;// equally go side thresh
		        }
		        return 1;// down goes after side
		    } else if (left.direction != Direction.DOWN && right.direction == Direction.DOWN) {
		        if(ResovleByBoundsThreshold(right, Direction.UP, deltaFallSpeed + GameManager.gameConfig.levelConfig.collisionBorderThreshold)) {
		            return 1;// equally go side thresh
		        }
		        return -1;// down goes after side
		    } else {
			    return 0;
			}
		} else {// grounded - give priority to the sides
			// LEFT is checked first, so if both side flags are set, the left ordering wins.
			if((PlayerController.state & PlayerState.LEFT) == PlayerState.LEFT) {// going left
				if(left.direction == Direction.FORWARD && ResovleByBoundsThreshold(left, Direction.LEFT, GameManager.gameConfig.levelConfig.collisionBorderThreshold)) {
					return right.direction == Direction.FORWARD && ResovleByBoundsThreshold(right, Direction.LEFT, GameManager.gameConfig.levelConfig.collisionBorderThreshold) ? 0 : -1;// forward over left once over the threshold normalized
				}
				if(right.direction == Direction.FORWARD && ResovleByBoundsThreshold(right, Direction.LEFT, GameManager.gameConfig.levelConfig.collisionBorderThreshold)) {
					return 1;// forward over left once over the threshold normalized
				}
				if(left.direction == Direction.LEFT) {
					return right.direction == Direction.LEFT ? 0 : -1;// Left over backwards and forward if was not over threshold
				}
				if(right.direction == Direction.LEFT) {
					return 1;
				}
				if(left.direction == Direction.BACKWARDS) {
					return right.direction == Direction.BACKWARDS ? 0 : -1;// backwards after forward
				}
				if(right.direction == Direction.BACKWARDS) {
                    return 1;
				}
				return 0;
			} else if((PlayerController.state & PlayerState.RIGHT) == PlayerState.RIGHT) {// going right
				if(right.direction == Direction.FORWARD && ResovleByBoundsThreshold(right, Direction.RIGHT, GameManager.gameConfig.levelConfig.collisionBorderThreshold)) {
				    return left.direction == Direction.FORWARD && ResovleByBoundsThreshold(left, Direction.RIGHT, GameManager.gameConfig.levelConfig.collisionBorderThreshold) ? 0 : 1;// forward over right once over the threshold normalized
				}
                if(left.direction == Direction.FORWARD && ResovleByBoundsThreshold(left, Direction.RIGHT, GameManager.gameConfig.levelConfig.collisionBorderThreshold)) {
                    return -1;// forward over right once over the threshold normalized
                }
				if(left.direction == Direction.RIGHT) {
					return right.direction == Direction.RIGHT ? 0 : -1;// Right over backwards and forward if was not over threshold
				}
				if(right.direction == Direction.RIGHT) {
					return 1;
				}
				if(left.direction == Direction.BACKWARDS) {
					return right.direction == Direction.BACKWARDS ? 0 : -1;// backwards after forward
				}
				if(right.direction == Direction.BACKWARDS) {
                    return 1;
				}
				return 0;
			} else {
				if(left.direction == Direction.FORWARD && right.direction != Direction.FORWARD) {
					return -1;
				}
				if(left.direction != Direction.FORWARD && right.direction == Direction.FORWARD) {
					return 1;
				}
				return 0;
			}
		}
	}

	/// <summary>
	/// On an empty list this only clears it. Call SortCollisionStack first, or index 0 is just the
	/// first hit that arrived.
	/// </summary>
	public void ResolveFirstCollision() {
		if(collisionInfoStack.Count != 0) {
			ResolveCollision(collisionInfoStack[0]);
		}
		collisionInfoStack.Clear();
	}

	public void ResolveCollision(CollisionInfo collisionInfo) {
		// While on a ramp every queued hit is ignored, and the caller still clears the list.
		if(PlayerController.instance.IsRamp()) {// no collisions when on ramp
			return;
		}

        // A null obstacle or an inactive object is skipped. Otherwise the obstacle component is
        // switched on before any outcome uses it.
        if(collisionInfo.obstacle == null || !collisionInfo.obstacle.gameObject.activeInHierarchy) {
			return;
		} else {
			collisionInfo.obstacle.enabled = true;
		}

		// In rush every obstacle is rushed through whatever its properties are. A ladder also
		// tells its ramp locator to run the ramp's own rush handling.
		if((PlayerController.state & PlayerState.RUSH) == PlayerState.RUSH) {
			if(collisionInfo.obstacle.obstacleType == ObstacleType.OBSTACLE_LADDER) {
				RampObstacleSpawnLocator ramp = collisionInfo.obstacle.locator as RampObstacleSpawnLocator;
				ramp.rampLocator.RushThroughRamp();
			}
			collisionInfo.obstacle.RushThroughObject();
			return;
		}

		switch(collisionInfo.obstacle.collisionProperties) {
			case CollisionProperties.SOFT:
				Stagger(collisionInfo);
				break;

			case CollisionProperties.FULL_HARD:
				Die(collisionInfo);
				break;

			case CollisionProperties.HARD:
				ResolveHardCollision(collisionInfo);
				break;
			
			case CollisionProperties.BOUNCE:
				Bounce(collisionInfo);
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// HARD obstacles pick their outcome from the direction the detector reported.
	/// </summary>
	private void ResolveHardCollision(CollisionInfo collisionInfo) {
		switch(collisionInfo.direction) {
			case Direction.FORWARD:
				// Sliding into a rollable obstacle passes through it as in rush.
				if(((PlayerController.state & PlayerState.SLIDE) == PlayerState.SLIDE) && collisionInfo.obstacle.rollable) {
					collisionInfo.obstacle.RushThroughObject();
				} else {
                    RampObstacleAdapter ramp = collisionInfo.obstacle as RampObstacleAdapter;
					// A ramp that has a ladder bumps the player back instead of staggering or
					// killing them.
					if(ramp != null && ramp.rampLocator.HasLadder()) {
						Bump(collisionInfo);
						break;
					}

					// A detector past the obstacle's forward-side edge by the threshold counts as
					// a glancing hit and staggers. A head-on hit kills.
					if(ResovleByBoundsThreshold(collisionInfo, Direction.FORWARD, GameManager.gameConfig.levelConfig.collisionBorderThreshold)) {
                        Stagger(collisionInfo);
					} else {
						Die(collisionInfo);
					}
				}
				break;
			
			case Direction.LEFT:
				// A bump needs both conditions: the detector is not past the side edge, and the
				// obstacle is in another lane. Any other side hit staggers.
				if(!ResovleByBoundsThreshold(collisionInfo, Direction.LEFT, GameManager.gameConfig.levelConfig.collisionBorderThreshold) && DifferentLanes(collisionInfo)) {
					Bump(collisionInfo);//left bump - different lanes not on edge
				} else {
                    Stagger(collisionInfo);
				}
				break;

			case Direction.RIGHT:
				if(!ResovleByBoundsThreshold(collisionInfo, Direction.RIGHT, GameManager.gameConfig.levelConfig.collisionBorderThreshold) && DifferentLanes(collisionInfo)) {
					Bump(collisionInfo);//right bump - different lanes not on edge
				} else {
                    Stagger(collisionInfo);
				}
				break;

			case Direction.BACKWARDS:
				if(collisionInfo.obstacle.obstacleType != ObstacleType.OBSTACLE_LADDER) {
					Stagger(collisionInfo);
				} else {
					Bump(collisionInfo);
				}
				break;

			// Hits from above have no effect.
			case Direction.UP:
				break;
			
			case Direction.DOWN:
				// Landing on a ramp bumps the player. Landing on any other hard obstacle bounces
				// them.
				if(collisionInfo.obstacle is RampObstacleAdapter) {
					Bump(collisionInfo);
				} else {
					Bounce(collisionInfo);
				}
				break;

			default:
				break;
		}
	}

    #endregion

    /// <summary>
    /// Each frame the mesh moves at most 2 units toward the destination, starting from this
    /// component's position. It stops once the mesh z reaches or passes the destination's z. The
    /// near clip plane is reset on every frame of the flight.
    /// </summary>
    private void PlayerHitFly()
    {   
        if ( bearFlying )
        {
            PlayerController.instance.playerMesh.transform.position = Vector3.MoveTowards(transform.position, TrownBearDestination.position, 2f);
            Camera.main.nearClipPlane = 0.05f;
            if (PlayerController.instance.playerMesh.transform.position.z <= TrownBearDestination.transform.position.z)
            {
                bearFlying = false;
            }
        }
    }
    private void LateUpdate()
    {
        PlayerHitFly();
    }
    // -----------------------------------
    #region Collider Resolvers
    // on collision enter we want to register obstacle into the collision stack so the resolve order is set right
    public void CollisionEnter(Collider detector, Collider other, Direction direction) {
		// Currency is collected at once rather than queued, so it never competes with obstacles
		// for priority. Objects tagged Pickup are ignored.
		if(other.CompareTag("SoftCurrency")) {
            ResolveSoftCurrencyCollision(other.gameObject);
        } else if (other.CompareTag("HardCurrency")) {
            ResolveHardCurrencyCollision(other.gameObject);
        } else if (other.CompareTag("Pickup")) {
            return;
        } else {
			collisionInfoStack.Add(new CollisionInfo(detector, other, direction));
		}
	}
 
	public void CollisionStay(Collider detector, Collider other, Direction direction) {
	}
 
	public void CollisionExit(Collider detector, Collider other, Direction direction) { }

    // now Colliders are on single gameObject and are just triggered off
    
	public void ResetColliders() {
        colliders.gameObject.SetActive(true);
        colliders.localScale = Vector3.one;

        forwardCollider.gameObject.SetActive(true);
        leftCollider.gameObject.SetActive(true);
        rightCollider.gameObject.SetActive(true);
        downCollider.gameObject.SetActive(true);

        rushPowerupCollider.gameObject.SetActive(false);
    }

    /// <summary>
    /// Deactivating the shared parent hides every detector while leaving each child's own active
    /// flag as it was.
    /// </summary>
    public void DeactivateAllColliders() {
        colliders.gameObject.SetActive(false);
    }

    public void SetRegularColliders(bool state) {
        forwardCollider.gameObject.SetActive(state);
        leftCollider.gameObject.SetActive(state);
        rightCollider.gameObject.SetActive(state);
        downCollider.gameObject.SetActive(state);
    }

    /// <summary>
    /// The rush detector and the regular detectors are always set to opposite states.
    /// </summary>
    public void SetRushPowerupCollider(bool state) {
        rushPowerupCollider.gameObject.SetActive(state);
        SetRegularColliders(!state);
    }

    public void SetCollidersScale(Vector3 scale) {
		colliders.localScale = scale;
	}
    #endregion

    #region Collision Resolvers
    private void ResolveSoftCurrencyCollision(GameObject currency) {
        // A coin that is already inactive, for example one already freed to the pool, is not
        // counted a second time.
        if(!currency.activeInHierarchy) {
            return;
        }
		// One coin adds 1, or 2 while the double-currency power-up is active.
		GameManager.gameStats.AddSoftCurrency(1);
	    if(GameManager.powerUps.doubleCurrencyPowerupActive) {
		    GameManager.gameStats.AddSoftCurrency(1);
	    }

        MasterAudio.PlaySound("double_honey_collect");

#region Power UPs
        // Feel bar collection only while we are not in rush.
        if((PlayerController.state & PlayerState.RUSH) != PlayerState.RUSH) {
		    // The rush bar only fills outside rush. A true result means the requirement is met, so
		    // rush starts at once.
		    if(GameManager.powerUps.FillBarAndCheckSoftCurrencyRequirements()) {
				PlayerController.Command(PlayerCommand.RUSH_START);
			}
		}
#endregion

#region Managers
		EffectManager.effectManager.NewEffect("HoneyPick", transform);
		HRPool.FreeCurrency(currency, CurrencyType.CURRENCY_SOFT);
#endregion

	}

	private void ResolveHardCurrencyCollision(GameObject currency) {
		if(!currency.activeInHierarchy) {
            return;
        }
        // A heart adds 1 hard currency, goes back to the pool, and plays an effect, a sound and an
        // analytics event.
        GameManager.gameStats.AddHardCurrency(1);

#region Managers
		HRPool.FreeCurrency(currency, CurrencyType.CURRENCY_HARD);
		EffectManager.effectManager.NewEffect("HeartPickup", transform);

        MasterAudio.PlaySound("revive-activated");

#endregion


#region CleverTap
        GameManager.gaevents.HeartPoweUpIncrease();
#endregion
    }

	/// <summary>
	/// Records the hit, then picks the death animation and sound from the obstacle's ground or air
	/// set based on the GROUNDED flag. The obstacle then handles its own hard interaction.
	/// </summary>
	private void Die(CollisionInfo collisionInfo) {
        GameManager.gameStats.hardObstacleHitCount++;
        GameManager.gaevents.ObstacleHitEvent(collisionInfo.obstacle.gameObject.name);
		if((PlayerController.state & PlayerState.GROUNDED) == PlayerState.GROUNDED) {
			PlayerController.Kill(collisionInfo.obstacle.groundDeathAnimationType);
			CameraController.ShakeEnter();
            MasterAudio.PlaySound(collisionInfo.obstacle.groundDeathSFX);
		} else {
			PlayerController.Kill(collisionInfo.obstacle.airDeathAnimationType);
			CameraController.ShakeEnter();
            MasterAudio.PlaySound(collisionInfo.obstacle.airDeathSFX);
		}
		collisionInfo.obstacle.SolveCollision();
		collisionInfo.obstacle.Interact(collisionInfo.obstacle.hardInteraction);
	}

	/// <summary>
	/// Knocks the player back with BumpBack's default argument and uses the obstacle's bump
	/// interaction.
	/// </summary>
	private void Bump(CollisionInfo collisionInfo) {
		CameraController.ShakeEnter();
		PlayerController.BumpBack();
		collisionInfo.obstacle.SolveCollision();
		collisionInfo.obstacle.Interact(collisionInfo.obstacle.bumpInteraction);
	}

	/// <summary>
	/// Unlike Bump, this passes false to BumpBack, adds a random stumble, and uses the soft
	/// interaction.
	/// </summary>
	private void Stagger(CollisionInfo collisionInfo) {
		CameraController.ShakeEnter();
		PlayerController.BumpBack(false);
		PlayerController.RandomStumble();
		collisionInfo.obstacle.SolveCollision();
		collisionInfo.obstacle.Interact(collisionInfo.obstacle.softInteraction);
	}

	/// <summary>
	/// The obstacle's bounceType decides how the controller bounces the player.
	/// </summary>
	private void Bounce(CollisionInfo collisionInfo) {
		collisionInfo.obstacle.SolveCollision();
		collisionInfo.obstacle.Interact(collisionInfo.obstacle.bounceInteraction);
		collisionInfo.obstacle.BounceEnter();
		PlayerController.Bounce(collisionInfo.obstacle.bounceType);
	}
	#endregion

    #region Utilities
    public bool ResovleByBoundsThreshold(CollisionInfo collisionInfo, Direction componentDirection, float threshold = 0f) {// if diff is < 0 collision is right, > 0 is left // collision + sign(comp) >> going same -> collision dir... going overse -> !collision
        // The absolute enum value minus one picks the bounds axis, and the enum's sign picks which
        // edge of the obstacle is tested.
        int index = Mathf.Abs((int)componentDirection) - 1;
        int sign = ((int)componentDirection) > 0 ? 1 : -1;
        float subjectComponent = collisionInfo.detector.bounds.center[index];
        float otherComponent = collisionInfo.other.bounds.center[index];
        // The threshold shrinks the obstacle's extent inward. For example, with center 10, extent
        // 1 and threshold 0.2, a positive side returns true when the detector center is above
        // 10.8, and a negative side when it is below 9.2.
        float extend = (collisionInfo.other.bounds.extents[index] - threshold) * sign;// thresh in meters
        if(sign < 0) {
            return subjectComponent < (otherComponent + extend);
        } else {
            return subjectComponent > (otherComponent + extend);
        }
    }

    /// <summary>
    /// Ramp obstacles compare the ramp locator's lane, and any other obstacle compares its own
    /// locator's lane, each against the player's current lane.
    /// </summary>
    public bool DifferentLanes(CollisionInfo collisionInfo) {
        RampObstacleAdapter rampAdapter = collisionInfo.obstacle as RampObstacleAdapter;
        if(rampAdapter != null) {
            return rampAdapter.rampLocator.lane != PlayerController.instance.currentLane;
        } else {
            return collisionInfo.obstacle.locator.lane != PlayerController.instance.currentLane;
        }
    }
    #endregion
}
