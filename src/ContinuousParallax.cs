/*
 * Scrolls the sprite sideways from its stored starting position. The offset grows with time, wraps
 * every half sprite width, and is shifted left by the camera's full view height.
 */
using UnityEngine;

public class ContinuousParallax : PositionStorer
{
    public float movement;
    public float speedModifier = 1f;
    public SpriteRenderer _spriteRenderer;

    protected override void Start()
    {
        base.Start();

        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        if(movement != 0)
        {
            float spriteWidth = _spriteRenderer.size.x;
            // For example, with movement 2, sprite width 10 and orthographic size 5, at time 3
            // this gives 6 % 5 = 1, minus 10, which is -9.
            float passedMovement = (Time.time * movement % (spriteWidth / 2)) - Camera.main.orthographicSize * 2;

            transform.localPosition = referencePosition + new Vector3(passedMovement, 0, 0);
        }
    }
}
