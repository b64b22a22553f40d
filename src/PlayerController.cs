/*
 * Drives the player character by hand rather than through physics forces. Update reads input into
 * a target velocity, jump and ladder state, and handles block pickup, rotation and the revolver.
 * FixedUpdate applies gravity and moves the Rigidbody2D in two passes, first along the ground
 * tangent and then vertically. Each pass casts the body ahead, strips velocity that points into
 * hit surfaces and stops short of contacts by a shell margin; the vertical pass also decides
 * grounding. Flags such as _emitSmoke and the turning flags are raised in one loop and consumed in
 * the other, and ladder overlap is tracked through OnLadderEnter and OnLadderExit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerController : MonoBehaviour {

    // Variables in Inspector
    public float minGroudNormalY = .65f;
    public float jumpHeight = 2.5f;
    /// <summary>
    /// Seconds after the last ground contact during which a jump is still accepted, as checked by
    /// CanJump.
    /// </summary>
    public float jumpLeniency = .1f;
    public float maxSpeed = 5f;
    /// <summary>
    /// Moves shorter than this skip the collision cast, and UpdateAnimation uses it as the walking
    /// speed threshold.
    /// </summary>
    private const float minMoveDistance = 0.001f;
    /// <summary>
    /// Casts reach this far past the move and stop this far before a hit, keeping a small gap to
    /// surfaces.
    /// </summary>
    private const float shellRadius = 0.1f;
    /// <summary>
    /// Size of the shared hit buffer, so a single cast reports at most 16 contacts.
    /// </summary>
    private const int maxCollisions = 16;
    private bool collidingWithLadder;
    public float ladderSpeed = 0.85f;
    public float pickUpDistance = 1f;
    /// <summary>
    /// Sideways offset of the shot ray from the centre of mass, mirrored by actualFacing.
    /// </summary>
    float xRevolverOffset = 0.65f;

    // Player Movement Setup
    private Vector2 _targetVelocity;
    private AudioSource _audioSource;
    private Rigidbody2D _rigidBody;
    private Collider2D _collider;
    /// <summary>
    /// Persists across physics steps: y accumulates gravity and jump impulses, x is replaced every
    /// step from _targetVelocity.
    /// </summary>
    private Vector2 _velocity;
    /// <summary>
    /// Last ground normal seen by MoveY; it keeps its value while airborne and tilts horizontal
    /// movement along slopes.
    /// </summary>
    private Vector2 _groundNormal = Vector2.up;
    private bool _grounded;
    /// <summary>
    /// Time.time of the most recent ground contact, compared against jumpLeniency in CanJump.
    /// </summary>
    private float _lastGrounded;
    private bool _climbing;
    /// <summary>
    /// Raised on a grounded direction change or a grounding change, emitted as one particle in
    /// Update and then cleared.
    /// </summary>
    private bool _emitSmoke;

    // Helps in raycasting and checking collision
    private ContactFilter2D _verticalFilter = new ContactFilter2D() { useTriggers = true, useLayerMask = true };
    /// <summary>
    /// Solid geometry with triggers excluded, used by both movement passes.
    /// </summary>
    private ContactFilter2D _contactFilter = new ContactFilter2D() { useTriggers = false, useLayerMask = true };
    /// <summary>
    /// Reused by every cast, so results must be copied out before the next cast overwrites them.
    /// </summary>
    private RaycastHit2D[] _hits = new RaycastHit2D[maxCollisions];
    /// <summary>
    /// Ladders currently overlapped; the player can climb while this set is non-empty.
    /// </summary>
    private HashSet<Ladder> _ladders = new HashSet<Ladder>();

    // blocks' handling
    private BlockPhysicsBehaviour collidedBlock;
    /// <summary>
    /// Block currently parented to the player, or null when the hands are empty.
    /// </summary>
    public BlockPhysicsBehaviour _heldBlock;
    /// <summary>
    /// Limited to the UFO layer in Start and used only by the upward shot raycast.
    /// </summary>
    ContactFilter2D ufoFilter = new ContactFilter2D() { useTriggers = false, useLayerMask = true };

    // Smoke Handling
    public ParticleSystem _walkSmoke;
    private ParticleSystemRenderer _walkSmokeRenderer;
    public ParticleSystem muzzleFlash;
    
    // Animators
    private Animator[] _animators;
    private SpriteRenderer[] _spriteRenderers;
    private int _stance;
    /// <summary>
    /// -1, 0 or 1 from horizontal input, 0 when idle; actualFacing keeps the last non-zero sign.
    /// </summary>
    private float _xDirection = 1f;
    private float actualFacing;
    // Turns of the held block seen in Update, kept for the next physics step's animation.
    private bool _turningCCW;
    private bool _turningCW;

    // Player Stance Enum
    private enum Stance {
        /// <summary>
        /// Cast to int and passed to every animator's Stance parameter, so the order must match the
        /// animator setup.
        /// </summary>
        Idling, Walking, Climbing, Jumping
    }

    // Variables used for revolver
    private bool _pauseAnimation;
    public float pewWait = 0.3f;
    /// <summary>
    /// Seconds since the last shot; a new shot needs it to reach pewWait.
    /// </summary>
    private float pewTimer;


    /// <summary>
    /// Caches components from this object and its children; _walkSmoke must already be assigned or
    /// the last line throws.
    /// </summary>
    private void OnEnable() {
        _rigidBody = GetComponent<Rigidbody2D>();
        _collider = GetComponent<Collider2D>();

        _animators = GetComponentsInChildren<Animator>();
        _spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        _audioSource = GetComponentInChildren<AudioSource>();

        _walkSmokeRenderer = _walkSmoke.GetComponent<ParticleSystemRenderer>();

    }

    private void Start() {
        // Collision Detection Settings
        _contactFilter.SetLayerMask(LayerMask.GetMask(Shape.DefaultLayerName));
        _verticalFilter.SetLayerMask(LayerMask.GetMask(Shape.SemiSolidLayerName));
        ufoFilter.SetLayerMask(LayerMask.GetMask("UFO"));

    }

    private void Update() {
        _targetVelocity = Vector2.zero;
        ComputeVelocity();

        Vector3 newFlip = _walkSmokeRenderer.flip;
        newFlip.x = _xDirection;
        _walkSmokeRenderer.flip = -newFlip;

        // One particle per flagged event, then the flag is cleared so it fires only once.
        if(_emitSmoke) {
            _walkSmoke.Emit(1);
            _emitSmoke = false;
        }

        PickOrThrowBlock();

        pewTimer += Time.deltaTime;
        Vector3 muzzlePosition = muzzleFlash.transform.localPosition;
        // The muzzle flash is moved to the side the player is heading; with no input it keeps its
        // last side.
        if(_xDirection > 0) {
            muzzlePosition.x = Mathf.Abs(muzzlePosition.x);
        } else if(_xDirection < 0) {
            muzzlePosition.x = -Mathf.Abs(muzzlePosition.x);
        }
        muzzleFlash.transform.localPosition = muzzlePosition;
        // The cooldown resets only when a shot actually fires.
        if(pewTimer >= pewWait && Input.GetButtonDown("Fire2")) {
            Shoot();
            pewTimer = 0;
        }
    }

    /// <summary>
    /// Flash, animation and sound play only with empty hands, but the upward UFO raycast runs
    /// either way.
    /// </summary>
    void Shoot() {
        if(!_heldBlock) {
            muzzleFlash.Emit(1);
            for(int i = 0; i < _animators.Length; i++) {
                if(Mathf.Abs(_velocity.x) > 0.01f) {
                    _animators[i].Play("Running");
                } else {
                    _animators[i].Play("CharaLegs_Shooting");
                }
                _animators[i].Play("CharaHat_Shooting");
                _animators[i].Play("CharaTorso_Shooting");
                _audioSource.Play();
            }
        }
        RaycastHit2D[] hits = new RaycastHit2D[1];
        // Before any horizontal input actualFacing is 0, which counts as facing right here.
        var offset = new Vector2(actualFacing < 0 ? -xRevolverOffset : xRevolverOffset, 0);
        // The one-element buffer keeps only the nearest UFO hit within 100 units straight up.
        if(Physics2D.Raycast(_rigidBody.worldCenterOfMass + offset, Vector3.up, ufoFilter, hits, 100f) > 0) {
            hits[0].collider.GetComponent<UnknownFlyingObjectControllerManagerScriptBehavior>().Explode();
        }
    }

    // Checks for objects on a trigger that can be picked up
    private void OnTriggerEnter2D(Collider2D collision) {
        // Any collider with a BlockPhysicsBehaviour above it qualifies, and the latest entry
        // replaces the earlier candidate.
        if(collision.transform.GetComponentInParent<BlockPhysicsBehaviour>() != null) {
            collidedBlock = collision.transform.GetComponentInParent<BlockPhysicsBehaviour>();
        }
    }

    // Discard objects on trigger if it goes out of the character's range
    private void OnTriggerExit2D(Collider2D collision) {
        var lastBlock = collision.transform.GetComponentInParent<BlockPhysicsBehaviour>();

        // Only leaving the remembered block clears it, so exiting an older block keeps the newer
        // candidate.
        if(collidedBlock == lastBlock) {
            collidedBlock = null;
        }
    }
    /// <summary>
    /// Rotation keys act only while holding a block; Fire1 picks up the candidate when the hands
    /// are empty, or drops the held block if its core is not overlapping.
    /// </summary>
    private void PickOrThrowBlock() {


        if(_heldBlock != null) {
            // Q and E rotate a held block by 90 degrees about Z; the same turns also trigger the
            // turning animations in UpdateAnimation.
            if(Input.GetKeyDown(KeyCode.Q)) {
                _heldBlock.transform.rotation = Quaternion.Euler(0, 0, _heldBlock.transform.rotation.eulerAngles.z - 90);
                _turningCCW = true;
            }
            if(Input.GetKeyDown(KeyCode.E)) {
                _heldBlock.transform.rotation = Quaternion.Euler(0, 0, _heldBlock.transform.rotation.eulerAngles.z + 90);
                _turningCW = true;
            }
        }

        if(Input.GetButtonDown("Fire1")) {
            if(_heldBlock == null) {
                // Occupied blocks cannot be taken, the same test UfoSpawner uses when choosing
                // targets.
                if(collidedBlock != null && !collidedBlock.ObjectIsOccupied) {
                    _heldBlock = collidedBlock;
                    _heldBlock.transform.parent = transform;
                    // Placed two units above the player's origin, keeping its own z, with
                    // collision off while carried.
                    _heldBlock.transform.localPosition = new Vector3(0, 2, _heldBlock.transform.localPosition.z);
                    _heldBlock.DisableCollision();

                }
            } else {
                // A drop is refused while the core overlaps something, and the block stays held.
                if(!_heldBlock.CoreIsOverlapping) {
                    // The block is released in place above the player, with collision restored.
                    _heldBlock.transform.parent = null;
                    _heldBlock.EnableCollision();
                    _heldBlock = null;
                }
            }
        }

    }

    /// <summary>
    /// Leaves the horizontal input in _targetVelocity, applies the jump impulse and decides whether
    /// the player is climbing.
    /// </summary>
    private void ComputeVelocity() {
        Vector2 newVelocity = Vector2.zero;

        newVelocity.x = Input.GetAxis("Horizontal");
        if(Mathf.Abs(newVelocity.x) > 0.01f) {
            var sign = Mathf.Sign(newVelocity.x);
            // Smoke only on starting to move or reversing, and only while grounded.
            if(_xDirection == 0 || _xDirection != sign) {
                _emitSmoke = _grounded;
            }
            _xDirection = sign;
            actualFacing = sign;
        } else {
            _xDirection = 0;
        }

        _pauseAnimation = false;

        bool jumped = Input.GetButtonDown("Jump") && CanJump;
        if(jumped) {
            // v = sqrt(2gh) reaches jumpHeight at the apex; with h 2.5 and gravity -9.81 that is
            // about 7.0 units per second.
            _velocity.y = Mathf.Sqrt(2.0f * jumpHeight * Mathf.Abs(Physics2D.gravity.y));
            _climbing = false;
        }

        if(CollidingWithLadder()) {
            var verticalInput = Input.GetAxis("Vertical");
            bool verticalInputPresent = Mathf.Abs(verticalInput) > 0.01f;

            // Once climbing, the player stays climbing until leaving all ladders or jumping; the
            // frame of a jump starts no climb, so held vertical input does not cancel the jump.
            if(!_climbing && !jumped) {
                // From the ground only upward input starts a climb, so pressing down at a ladder's
                // foot does nothing; in the air any vertical input grabs on.
                if(_grounded)
                    _climbing = verticalInput > 0.0f;
                else {
                    _climbing = verticalInputPresent;
                }
            }

            if(_climbing) {
                // Vertical speed is cleared each frame while climbing, and FixedUpdate adds no
                // gravity, so the player holds still without input.
                _velocity.y = 0f;
                _pauseAnimation = !verticalInputPresent;
                if(verticalInputPresent) {
                    _velocity.y = ladderSpeed * Mathf.Sign(verticalInput);
                }
            }
        } else if(_climbing) {
            // Walking off every ladder mid-climb drops vertical speed to zero before gravity
            // resumes.
            _velocity.y = 0f;
            _climbing = false;
        }

        _targetVelocity = newVelocity * maxSpeed;
    }

    /// <summary>
    /// Runs gravity, the tangent move, the vertical move and then animation; _grounded is cleared
    /// first and set again only by MoveY.
    /// </summary>
    private void FixedUpdate() {
        if(!_climbing)
            _velocity += Physics2D.gravity * Time.fixedDeltaTime;

        var oldGrounded = _grounded;

        // Horizontal speed carries no momentum and is replaced by input every step.
        _velocity.x = _targetVelocity.x;
        _grounded = false;

        var deltaPosition = _velocity * Time.fixedDeltaTime;

        // (ny, -nx) is the ground tangent: a flat normal (0, 1) gives (1, 0), and a normal (-0.6,
        // 0.8) gives (0.8, 0.6), so walking right climbs the slope at the same speed.
        var nextMovement = new Vector2(_groundNormal.y, -_groundNormal.x) * deltaPosition.x;
        MoveX(nextMovement);

        var verticalMovement = Vector2.up * deltaPosition.y;
        MoveY(verticalMovement);

        UpdateAnimation();

        // Taking off or landing also emits smoke on the next Update.
        if(_grounded != oldGrounded) {
            _emitSmoke = true;
        }
    }

    /// <summary>
    /// Climbing outranks grounded, which outranks airborne, when choosing the stance.
    /// </summary>
    private void UpdateAnimation() {
        if(_climbing) {
            _stance = (int) Stance.Climbing;
        } else if(_grounded) {
            if(Mathf.Abs(_velocity.x) >= minMoveDistance) {
                _stance = (int) Stance.Walking;
            } else {
                _stance = (int) Stance.Idling;
            }
        } else {
            _stance = (int) Stance.Jumping;
        }

        for(int i = 0; i < _spriteRenderers.Length; i++) {

            // With no input the sprites keep their last facing.
            if(_xDirection < 0) {
                _spriteRenderers[i].flipX = true;
            } else if(_xDirection > 0) {
                _spriteRenderers[i].flipX = false;
            }
        }

        for(int i = 0; i < _animators.Length; i++) {
            _animators[i].SetInteger("Stance", _stance);
            _animators[i].SetBool("CarryingBlock", _heldBlock != null);

            if(_heldBlock != null) {
                if(_turningCCW) {
                    _animators[i].Play("CharaHat_TurningCCW");
                    _animators[i].Play("CharaTorso_TurningCCW");
                    _animators[i].Play("CharaLegs_TurningCCW");
                }
                if(_turningCW) {
                    _animators[i].Play("CharaHat_TurningCW");
                    _animators[i].Play("CharaTorso_TurningCW");
                    _animators[i].Play("CharaLegs_TurningCW");
                }
            }

            if(_pauseAnimation) {
                _animators[i].speed = 0;
            } else {
                _animators[i].speed = 1;
            }
        }
        // Cleared after every animator has seen them, so each turn plays once.
        _turningCCW = false;
        _turningCW = false;
    }

    private enum MoveMode { MoveX = 0, MoveY = 1 };

    /// <summary>
    /// Casts along the move, removes velocity pointing into each hit normal and shortens the step
    /// to stop shellRadius before the nearest hit; a hit closer than shellRadius gives a negative
    /// distance, which moves the body back.
    /// </summary>
    private void MoveX(Vector2 move) {
        float distance = move.magnitude;

        if(distance > minMoveDistance) {
            var count = _rigidBody.Cast(move, _contactFilter, _hits, distance + shellRadius);

            // Only the first count entries of the shared buffer are valid.
            foreach(var hit in _hits.Take(count).ToArray()) {
                var currentNormal = hit.normal;

                var projection = Vector2.Dot(_velocity, currentNormal);
                if(projection < 0) {
                    _velocity = _velocity - projection * currentNormal;
                }

                distance = Mathf.Min(hit.distance - shellRadius, distance);
            }
        }

        // Short moves skip the cast and are applied as they are.
        _rigidBody.position += move.normalized * distance;
    }

    /// <summary>
    /// Same as MoveX, but it also takes one-way platforms into account and decides grounding from
    /// hit normals.
    /// </summary>
    private void MoveY(Vector2 move) {
        float distance = move.magnitude;

        if(distance > minMoveDistance) {


            var count = _rigidBody.Cast(move, _contactFilter, _hits, distance + shellRadius);
            // Copied because the semi-solid cast below overwrites _hits.
            var solidHits = _hits.Take(count).ToArray();
            var semiSolidCount = _rigidBody.Cast(move, _verticalFilter, _hits, distance + shellRadius);

            var playerBottom = _collider.bounds.min.y;

            // Semi-solid hits count only if they face up and their top lies below the player's
            // feet, so the player passes through from below and lands from above.
            var semiSolidHits = _hits.Take(semiSolidCount).Where(rch => rch.normal.y > 0 && rch.collider.bounds.max.y < playerBottom).ToArray();

            // Union drops hits that appear in both lists.
            foreach(var hit in solidHits.Union(semiSolidHits).ToArray()) {
                var currentNormal = hit.normal;

                // A steep enough upward normal grounds the player; zeroing its x keeps the
                // following velocity correction from pushing sideways.
                if(currentNormal.y > minGroudNormalY) {
                    _grounded = true;

                    _lastGrounded = Time.time;
                    _groundNormal = currentNormal;
                    currentNormal.x = 0;
                }

                var projection = Vector2.Dot(_velocity, currentNormal);
                if(projection < 0) {
                    _velocity = _velocity - projection * currentNormal;
                }

                distance = Mathf.Min(hit.distance - shellRadius, distance);
            }
        }

        _rigidBody.position += move.normalized * distance;
    }

    /// <summary>
    /// Example: grounded last at 3.00 s with jumpLeniency 0.1, a jump at 3.08 s is allowed and at
    /// 3.12 s refused; climbing always allows it.
    /// </summary>
    public bool CanJump {
        get {
            return _climbing || Time.time - jumpLeniency <= _lastGrounded;
        }
    }

    public void OnLadderEnter(Ladder ladder) {
        _ladders.Add(ladder);
    }

    public void OnLadderExit(Ladder ladder) {
        _ladders.Remove(ladder);
    }

    private bool CollidingWithLadder() {
        return _ladders.Count > 0;
    }

}
