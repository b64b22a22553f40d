/*
 * Spawns a UFO every 15 to 25 seconds, chosen at random, to carry off a random unoccupied block.
 * The UFO appears 6 to 8 units above the block, just beyond one screen edge, and is told to flee
 * to the opposite edge afterwards.
 */
using System.Linq;
using UnityEngine;

public class UfoSpawner : MonoBehaviour
{
    public GameObject ufoPrefab;
    public float minWaitTime = 15;
    public float maxWaitTime = 25;

    float timer;
    float nextUfo;

    float leftmost;
    float rightmost;

    void Start()
    {
        var ufoWidth = ufoPrefab.GetComponentInChildren<SpriteRenderer>().bounds.size.x;
        // Edges are pushed out by half a UFO width so it starts and ends fully off screen.
        leftmost = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, Camera.main.nearClipPlane)).x - ufoWidth / 2;
        rightmost = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, Camera.main.nearClipPlane)).x + ufoWidth / 2;
        ResetTimer();
    }

    void ResetTimer()
    {
        timer = 0;
        // A new wait is drawn every time, whether or not the spawn succeeds.
        nextUfo = UnityEngine.Random.Range(minWaitTime, maxWaitTime);
    }

    void Update()
    {
        timer += Time.deltaTime;

        if(timer >= nextUfo) {
            ResetTimer();
            SpawnUfo();
        }
    }

    private GameObject[] GetBlocks()
    {
        return UnityEngine.Object
            .FindObjectsOfType<BlockPhysicsBehaviour>()
            .Where(bpb => !bpb.ObjectIsOccupied)
            .Select(bpb => bpb.gameObject)
            .ToArray();
    }

    void SpawnUfo()
    {
        var blocks = GetBlocks();
        // With no free block nothing spawns, and the timer has already restarted for another wait.
        if(blocks.Length == 0) {
            return;
        }

        var block = blocks[UnityEngine.Random.Range(0, blocks.Length)];
        var spawnPos = block.transform.position;
        spawnPos.y += UnityEngine.Random.Range(6f, 8f);

        float escape;

        // Even chance of entering from either side.
        if(UnityEngine.Random.value < 0.5f) {
            spawnPos.x = leftmost;
            escape = rightmost;
        } else {
            spawnPos.x = rightmost;
            escape = leftmost;
        }

        var ufo = UnityEngine.Object.Instantiate(ufoPrefab, spawnPos, Quaternion.identity).GetComponentInChildren<UnknownFlyingObjectControllerManagerScriptBehavior>();
        ufo.target = block;
        ufo.escapeX = escape;
    }
}
