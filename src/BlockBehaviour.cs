/*
 * An empty marker type: other scripts detect blocks by checking for this component.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class BlockBehaviour : MonoBehaviour
{

}
