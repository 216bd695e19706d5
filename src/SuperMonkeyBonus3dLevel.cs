/*
 * Builds a chain of level blocks: a fixed start block, numBlocks blocks drawn from weighted groups
 * in the order given by _pattern, and a fixed end block. Each block is instantiated under this
 * object and placed at the previous block's end transform. It is then linked from that block
 * through _nextBlock, and OnBlockCreated is raised for it. Random draws keep a running turn total
 * between -1 and 1.
 */
using UnityEngine;
using System;


public class SuperMonkeyBonus3dLevel : MonoBehaviour
{
	public SuperMonkeyBonus3dLevelBlock _startBlock;
	public SuperMonkeyBonus3dLevelBlock _endBlock;
	public WeightedItems[] _levelBlocks;
	public int[] _pattern;

	private SuperMonkeyBonus3dLevelBlock[] _spawnedBlocks;
	private int _blockCount;

	#region calculated info

	private int _turnMod;

	#endregion calculated info

	public event Action<SuperMonkeyBonus3dLevelBlock> OnBlockCreated; 

	public SuperMonkeyBonus3dLevelBlock GetStartBlock()
	{
		return _spawnedBlocks[0];
	}

	public SuperMonkeyBonus3dLevelBlock GetEndBlock()
	{
		return _spawnedBlocks[_spawnedBlocks.Length - 1];
	}

	public void LoadLevel(int numBlocks)
	{

		// Two extra slots hold the start and end blocks. For example, numBlocks 3 gives 5 slots,
		// with index 0 as the start block and index 4 as the end block.
		_spawnedBlocks = new SuperMonkeyBonus3dLevelBlock[numBlocks + 2];
		SpawnBlock(0, _startBlock);
		for (int i = 0; i < numBlocks; i++)
		{
			SpawnBlock(1 + i);
		}
		SpawnBlock(_spawnedBlocks.Length - 1, _endBlock);
	}

	public void SpawnBlock(int spawnedIndex, SuperMonkeyBonus3dLevelBlock customBlock = null)
	{
		int blockCount = _blockCount;
		// These values are taken before GetRandomBlock increments _blockCount. With a pattern of
		// length 4 and a count of 5, the round is 1 and the id is 1. Custom blocks get -1 for
		// both.
		int patternIdx = blockCount / _pattern.Length;
		int blockIdx = blockCount % _pattern.Length;
		SuperMonkeyBonus3dLevelBlock block = customBlock ?? GetRandomBlock();
		if (customBlock != null)
		{
			patternIdx = -1;
			blockIdx = -1;
		}
		SuperMonkeyBonus3dLevelBlock newBlock = Instantiate(block);
		newBlock.name += " " + blockCount;
		newBlock.Init(this, blockIdx, patternIdx);
		Transform newTransform = newBlock.transform;
		newTransform.parent = transform;
		// Every index above 0 reads the previous slot, so blocks must be spawned in increasing
		// index order. Index 0 sits at the level's local origin.
		if (spawnedIndex > 0)
		{
			SuperMonkeyBonus3dLevelBlock prevBlock = _spawnedBlocks[spawnedIndex - 1];
			Transform prevTransform = prevBlock._endTransform;
			newTransform.position = prevTransform.position;
			newTransform.eulerAngles = prevTransform.eulerAngles;
			prevBlock._nextBlock = newBlock;
		}
		else
		{
			newTransform.localPosition = Vector3.zero;
			newTransform.localRotation = Quaternion.identity;
		}
		_spawnedBlocks[spawnedIndex] = newBlock;
		if (OnBlockCreated != null)
		{
			OnBlockCreated(newBlock);
		}
	}

	SuperMonkeyBonus3dLevelBlock GetRandomBlock()
	{
		int idx = _pattern[_blockCount++ % _pattern.Length];
		WeightedItems group = _levelBlocks[idx];
		SuperMonkeyBonus3dLevelBlock block;
		do
		{
			block = group.GetRandomItem().GetComponent<SuperMonkeyBonus3dLevelBlock>();
		} while (Mathf.Abs(_turnMod + block._turnMod) > 1);
		_turnMod += block._turnMod;
		return block;
	}
}
