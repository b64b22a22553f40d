/*
 * Bobs the object around its stored start position, sine on x and cosine on y, each with its own
 * amplitude and rate.
 */
using UnityEngine;

public class Sine : PositionStorer
{
    public Vector2 offset;
    public Vector2 times;
    protected override void Start ()
    {
        base.Start();
    }

    private void Update ()
    {
        transform.localPosition = referencePosition + new Vector3(
            Mathf.Sin(Time.time * times.x) * offset.x,
           Mathf.Cos(Time.time * times.y) * offset.y
        );
    }
}
