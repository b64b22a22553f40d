/*
 * Records the object's local position at Start as a baseline for subclasses to offset.
 */
using UnityEngine;

public class PositionStorer : MonoBehaviour
{
    public Vector3 referencePosition;

    protected virtual void Start ()
    {
        referencePosition = transform.localPosition;
    }
}
