/*
 * Keeps a block aligned and still while it rests on another block, and decides where players may
 * step on it. Each physics step, box casts around every solid child collider find whether another
 * block sits on top, lies beneath or overlaps it. The results set public flags and switch each
 * collider's step platform on or off. A grounded block keeps only its vertical velocity, while an
 * airborne one has its local x snapped to the nearest half unit. EnableCollision and
 * DisableCollision switch between a dynamic, solid mode and a kinematic, trigger-only mode, and
 * both need Start to have filled the collider array first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

public class BlockPhysicsBehaviour : BlockBehaviour
{
    private Rigidbody2D _rigidBody;
    private BoxCollider2D[] _colliders;
    /// <summary>
    /// One entry per solid collider, holding the step controller on that collider's own object;
    /// FixedUpdate looks it up for each collider to toggle stepping.
    /// </summary>
    private Dictionary<BoxCollider2D, BlockStepController> stepMap = new Dictionary<BoxCollider2D, BlockStepController>();

    private bool ObjectIsGrounded { get; set; }
    public bool ObjectIsOccupied { get; set; }

    public bool CoreIsOverlapping { get; set; }

    void Start()
    {
        _rigidBody = GetComponent<Rigidbody2D>();

        // Colliders that are already triggers when Start runs are left out here, so they never
        // take part in the checks or in the mode switches.
        _colliders = GetComponentsInChildren<BoxCollider2D>()
            .Where(bc => !bc.isTrigger)
            .ToArray();

        foreach (BoxCollider2D bc in _colliders)
        {
            BlockStepController bsc = bc.GetComponent<BlockStepController>();

            stepMap.Add(bc, bsc);
        }
    }

    void FixedUpdate()
    {
        UpdateGroundedAndOccupationAndOverlap();

        // Zeroing the horizontal speed keeps a block that rests on another from sliding off
        // sideways while it can still fall.
        if (ObjectIsGrounded)
        {
            _rigidBody.velocity = new Vector2(0, _rigidBody.velocity.y);
        }
        else
        {
            Snap();
        }
    }

    public void EnableCollision()
    {
        _rigidBody.isKinematic = false;
        _rigidBody.velocity = Vector2.zero;

        for (int i = 0; i < _colliders.Length; ++i)
        {
            _colliders[i].isTrigger = false;
        }

        // Snapping right after collision is restored puts the released block on the half-unit grid
        // before physics moves it.
        Snap();
    }

    public void DisableCollision()
    {
        _rigidBody.isKinematic = true;
        _rigidBody.velocity = Vector2.zero;

        for (int i = 0; i < _colliders.Length; ++i)
        {
            _colliders[i].isTrigger = true;
        }
    }

    private void Snap()
    {
        Vector3 pos = transform.localPosition;
        // Only x is rounded, to the nearest 0.5: an x of 1.3 doubles to 2.6, rounds to 3 and
        // halves to 1.5.
        transform.localPosition = new Vector3(Mathf.Round(pos.x * 2) / 2, pos.y, pos.z);
    }

    void UpdateGroundedAndOccupationAndOverlap()
    {
        bool hasBeenOccupied = false, hasBeenGrounded = false, hasBeenCoreOverlapping = false;

        for (int i = 0; i < _colliders.Length; ++i)
        {
            BoxCollider2D collider = _colliders[i];
            // Distance from the collider's center to its top or bottom edge, counting the rounded
            // edge, so the casts sit just past that edge.
            float extentAdjustment = collider.bounds.extents.y + collider.edgeRadius;

            // Kinematic blocks skip the above and below checks, so they report neither occupied
            // nor grounded, and their step platforms keep whatever state they last had.
            if (!_rigidBody.isKinematic)
            {
                // Detect occupation above block.
                Vector2 position = (Vector2)collider.bounds.center + new Vector2(0, extentAdjustment);
                // A thin band, 0.25 tall and as wide as the collider.
                Vector2 size = new Vector2(collider.bounds.size.x, 0.25f);
                // A cast distance of zero makes this an overlap test of the band at that spot,
                // with trigger colliders dropped.
                var aboveHits = Physics2D.BoxCastAll(position, size, 0, Vector2.up, 0).Where(rch => !rch.collider.isTrigger);

                // Only blocks other than this one count as occupying; once one collider finds one,
                // the test is skipped for the rest.
                if (!hasBeenOccupied)
                    hasBeenOccupied = aboveHits.Where(rch => rch.transform != transform && rch.transform.GetComponent<BlockBehaviour>() != null).Count() > 0;

                // Check if stepping steppable
                if (aboveHits.Where(rch => rch.transform.GetComponent<BlockBehaviour>() != null && rch.collider != collider).Count() > 0)
                {
                    // Unlike the occupation test, this one also counts this block's own other
                    // colliders, so a part with another part of the same block on top can't be
                    // stepped on.
                    stepMap[collider].DisableStepping();
                }
                else
                {
                    stepMap[collider].EnableStepping();
                }

                // Detect on ground.
                if (!hasBeenGrounded)
                {
                    // The same band, placed just below the collider; only a solid collider of
                    // another block counts as ground.
                    var groundHits = Physics2D.BoxCastAll((Vector2)collider.bounds.center - new Vector2(0, extentAdjustment), size, 0, Vector2.down, 0)
                        .Where(rch => !rch.collider.isTrigger && rch.transform != transform && rch.transform.GetComponent<BlockBehaviour>() != null);

                    if (groundHits.Count() > 0)
                    {
                        hasBeenGrounded = true;
                    }
                }
            }

            if (!hasBeenCoreOverlapping)
            {
                // A box the full size of the collider, at its center, finds other solid blocks
                // pushing into this one; unlike the checks above, it also runs while kinematic.
                var overlapHits = Physics2D.BoxCastAll(collider.bounds.center, collider.bounds.size, 0, Vector2.zero, 0);

                hasBeenCoreOverlapping = overlapHits
                        .Where(rch => !rch.collider.isTrigger && rch.transform != transform && rch.transform.GetComponent<BlockBehaviour>() != null)
                        .Count() > 0;
            }
        }

        // Flags are written only after every collider has been checked, so readers never see
        // half-updated values.
        ObjectIsGrounded = hasBeenGrounded;
        ObjectIsOccupied = hasBeenOccupied;
        CoreIsOverlapping = hasBeenCoreOverlapping;
    }

    void Update()
    {

    }
}
