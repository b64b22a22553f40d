/*
 * Keeps this object on the position of the UFO found under the same parent, copying it every
 * frame.
 */
using UnityEngine;

public class UfoParticles : MonoBehaviour {
    UnknownFlyingObjectControllerManagerScriptBehavior ufo;
    void OnEnable() {
        ufo = transform.parent.GetComponentInChildren<UnknownFlyingObjectControllerManagerScriptBehavior>();
    }

    void Start() {

    }


    void Update() {
        transform.position = ufo.transform.position;
    }
}
