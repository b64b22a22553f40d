/*
 * On Awake, adds a 1 by 4 trigger box and tells any PlayerController that enters or leaves it
 * which ladder it is on.
 */
using UnityEngine;

public class Ladder : MonoBehaviour
{
    public BoxCollider2D trigger;

    void Awake()
    {
        trigger = gameObject.AddComponent<BoxCollider2D>();
        trigger.isTrigger = true;
        trigger.size = new Vector2(1, 4);
    }

    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only a collider on the same object as a PlayerController counts; other colliders are
        // ignored.
        PlayerController pc = other.GetComponent<PlayerController>();

        if (pc)
        {
            pc.OnLadderEnter(this);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        PlayerController pc = other.GetComponent<PlayerController>();

        if (pc)
        {
            pc.OnLadderExit(this);
        }
    }
}
