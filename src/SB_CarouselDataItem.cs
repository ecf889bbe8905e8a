/*
 * Holds the data for one carousel entry: id, sprite reference, position, flags and scale. It also
 * stores the bounds and carousel width used to lay the entry out.
 */
using UnityEngine;

public class SB_CarouselDataItem : MonoBehaviour {


	public const string BUILD = "build";
	public const string GARDEN = "garden";

	public int objectId		= 0;
	public string objectRef	= "sticker_1";
	public int position		= 0;

	public bool locked		= false;
	public bool visible		= true;
	public bool active		= true;
	public float scale 		= 1;

	public GameObject item;
	public bool forceScaleInCarousel = false;

	public Vector3 targetPos;

	// collider bounds, carousel width, etc

	private bool _boundsSet = false;

	private float _cwidth	= 0;

	private Bounds bounds	= new Bounds (new Vector3 (0, 0, 0), new Vector3 (100, 100, 1));
	
	private void Update () {
	}

	public void SetCarouselWidth(float wid)
	{
		_cwidth = wid;
	}
	public float GetCarouselWidth()
	{
		return _cwidth;
	}

	/// <summary>
	/// Returns true only when both active and visible are true; locked has no effect on the result.
	/// </summary>
	public bool isActive()
	{
		if (this.active == false)
		{
			return false;
		}
		if (this.visible == false)
		{
			return false;
		}
		return true;
	}

	public void SetBounds(Bounds tb)
	{
		bounds = tb;
		_boundsSet = true;
	}

	/// <summary>
	/// Bounds given to SetBounds take precedence. Otherwise the tk2dBaseSprite on item is preferred
	/// over the one on this object. With neither sprite present, the default 100 by 100 by 1 box at
	/// the origin is returned.
	/// </summary>
	public Bounds GetBounds()
	{
		if (_boundsSet)
		{
			return bounds;
		}else
		{
			var stb = this.gameObject.GetComponent<tk2dBaseSprite>();
			if(item != null && item.GetComponent<tk2dBaseSprite>() != null)
			{
				stb = item.GetComponent<tk2dBaseSprite>();
			}

			if(stb != null)
			{
				return stb.GetBounds();
			}else{

				return bounds;
				
			}
		}
	}

	protected void OnDestroy()
	{
		item = null;
	}
}
