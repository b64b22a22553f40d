/*
 * On Awake, creates the set numbers of regular blocks and ladders with random sprites and
 * positions, and gives each ladder a child on the ladder layer that carries a Ladder trigger.
 */
using UnityEngine;

public class BlockSpawner : MonoBehaviour
{
    public int numberOfBlocks = 3;
    public int numberOfLadders = 3;

    BlockRepository _blockRepository;

    void Awake()
    {
        _blockRepository = GetComponent<BlockRepository>();

        for (int i = 0; i < numberOfBlocks; ++i)
        {
            GameObject _block = Shape.CreateBlock(_blockRepository.regularBlocks[Random.Range(0, _blockRepository.regularBlocks.Length)]);
            // Blocks stack four units apart, starting ten units above the spawner; the integer
            // Range leaves out its maximum, so the x offset runs from -20 to 14.
            _block.transform.position = transform.position + new Vector3(Random.Range(-20, 15), 10 + i * 4);
        }

        for (int i = 0; i < numberOfLadders; ++i)
        {
            GameObject _ladder = Shape.CreateBlock(_blockRepository.ladderBlocks[Random.Range(0, _blockRepository.ladderBlocks.Length)], shape : Shape.ShapeI, name : "Ladder " + i);
            // Ladders are placed in world space, ignoring where the spawner is: x runs from -10 to
            // 9, and each ladder sits four units above the one before.
            _ladder.transform.position = new Vector3(Random.Range(-10, 10), i * 4);

            GameObject _trigger = new GameObject();
            _trigger.transform.SetParent(_ladder.transform, false);
            _trigger.layer = Shape.LadderLayer;
            _trigger.AddComponent<Ladder>().enabled = true;
        }
    }
}
