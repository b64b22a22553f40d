/*
 * Start builds a child "BlockStep" object on the semi-solid layer, with a trigger box collider
 * that shares the game's physics material and, unless hidden, a quad marker. BlockPhysicsBehaviour
 * then calls EnableStepping or DisableStepping every physics step, and each call switches the
 * collider and the marker's renderer together.
 */
using UnityEngine;

public class BlockStepController : MonoBehaviour
{
    GameObject _stepObject;
    Collider2D _collider;
    GameObject _stepIndicator;

    public bool _hideSteppingIndicator;

    void Start()
    {
        _stepObject = new GameObject("BlockStep");
        _stepObject.transform.parent = transform;
        _stepObject.transform.localPosition = Vector3.zero;
        _stepObject.layer = Shape.SemiSolidLayer;
        _collider = _stepObject.AddComponent<BoxCollider2D>();
        _collider.isTrigger = true;
        _collider.sharedMaterial = Shape.physicsMaterial;

        // When the marker is hidden, _stepIndicator stays null, which is why both toggles check
        // the same flag before they touch it.
        if (!_hideSteppingIndicator)
        {
            _stepIndicator = GameObject.CreatePrimitive(PrimitiveType.Quad);
            _stepIndicator.transform.parent = _stepObject.transform;
            _stepIndicator.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Needs Start to have run, since _collider is created there.
    /// </summary>
    public void EnableStepping()
    {
        _collider.enabled = true;

        if (!_hideSteppingIndicator)
        {
            _stepIndicator.GetComponent<MeshRenderer>().enabled = true;
        }
    }

    public void DisableStepping()
    {
        _collider.enabled = false;

        if (!_hideSteppingIndicator)
        {
            _stepIndicator.GetComponent<MeshRenderer>().enabled = false;
        }
    }
}
