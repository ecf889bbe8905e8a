/*
 * Immutable settings for one level: the tree type count, the total distance and three sticker
 * targets, set once in the constructor and exposed through read-only properties.
 */
using UnityEngine;

public class LevelDataVO 
{
	private int _sticker1Target;
	private int _sticker2Target;
	private int _sticker3Target;

	/// <summary>
	/// These defaults are always overwritten, because the sole constructor assigns every field.
	/// </summary>
	private float _totalDist = 100f;
	private int _treeTypes = 1;

	public LevelDataVO (int trees, float distance, int sticker1Target, int sticker2Target, int sticker3Target)
	{
		_treeTypes = trees;
		_totalDist = distance;
		_sticker1Target = sticker1Target;
		_sticker2Target = sticker2Target;
		_sticker3Target = sticker3Target;

	}
	
	public int treeTypes{
		get{return _treeTypes;}
	}
	public float totalDist{
		get{return _totalDist;}
	}

	public int sticker1Target{
		get{return _sticker1Target;}
	}
	public int sticker2Target{
		get{return _sticker2Target;}
	}
		
	public int sticker3Target{
		get{return _sticker3Target;}
	}
	
	/// <summary>
	/// Formats all five values as comma-separated name and value pairs.
	/// </summary>
	public override string ToString ()
	{
		return "treeTypes: " + treeTypes + ", totalDist: " + totalDist + ", sticker1Target: " + 
		sticker1Target + ", sticker2Target: " + sticker2Target + ", sticker3Target: "+ sticker3Target;
		
	}
}
