/*
 * A component whose only method, Start, is empty.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
    void Start()
    {
    }
}
