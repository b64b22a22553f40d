using UnityEngine;

/// <summary>
/// Offsets each child by how far the camera has moved since Start, scaled by the child's local z.
/// </summary>
public class ParallaxChildren : PositionStorer
{
    protected override void Start()
    {
        base.Start();

        referencePosition = Camera.main.transform.position;
    }

    void Update()
    {
        foreach (Transform child in transform)
        {
            float distance = child.transform.localPosition.z;

            // A child at z zero is left in place, which also avoids dividing by zero.
            if (distance != 0)
            {
                Vector3 movement = Camera.main.transform.position - referencePosition;

                // Larger z makes horizontal drift smaller but vertical drift larger; a camera
                // shift of 20 at z 2 moves the child by x -1 and y 2 from where it was placed.
                child.transform.localPosition += new Vector3(-movement.x / 10 / distance, movement.y / 10 * distance, 0);
            }
        }

        // Each frame adds the drift of the camera's move since the last one.
        referencePosition = Camera.main.transform.position;
    }
}
