/*
 * Sprite pools for each kind of block, filled in the Inspector; BlockSpawner draws its regular and
 * ladder sprites from them.
 */
using UnityEngine;

public class BlockRepository : MonoBehaviour
{
    public Sprite[] regularBlocks = new Sprite[0];
    public Sprite[] fragileBlocks = new Sprite[0];
    public Sprite[] heavyBlocks = new Sprite[0];

    public Sprite[] ladderBlocks = new Sprite[0];
    public Sprite[] scaffoldBlocks = new Sprite[0];
}
