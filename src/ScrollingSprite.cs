/*
 * Drifts every child sprite right by scrollFactor units per second, wrapping each one back by two
 * sprite widths once its x passes its own width.
 */
using UnityEngine;

public class ScrollingSprite : MonoBehaviour
{
    public float scrollFactor = 0.1f;

    private GameObject[] spriteObjects;
    private SpriteRenderer[] renderers;

    private void Start()
    {
        renderers = GetComponentsInChildren<SpriteRenderer>();
        spriteObjects = new GameObject[renderers.Length];
        for(int i = 0; i < renderers.Length; i++) {
            spriteObjects[i] = renderers[i].gameObject;
        }
    }

    private void Update()
    {
        for(int i = 0; i < spriteObjects.Length; i++) {

            float length = renderers[i].sprite.bounds.size.x;
            Vector3 scrollerPosition = spriteObjects[i].transform.position;

            scrollerPosition.x = scrollerPosition.x + (scrollFactor * Time.deltaTime);

            // Example: a sprite 10 wide reaching x 10 jumps to -10, so it cycles through a span 20
            // wide.
            if(scrollerPosition.x >= length) {
                scrollerPosition.x = scrollerPosition.x - (2 * length);
            }

            spriteObjects[i].transform.position = scrollerPosition;
        }
    }
}
