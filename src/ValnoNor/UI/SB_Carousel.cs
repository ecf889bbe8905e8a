/*
 * Lays out a horizontal row of sprite objects under a "Content" child and lets the pointer scroll
 * that row, with inertia and a spring-back past the ends. Setup or the Add and Remove calls parent
 * the items and rerun the layout, which also sets the scroll bounds. A press hit-tests the items
 * and starts a per-frame drag coroutine. A release starts the inertia coroutine, and a short
 * press-to-release travel counts as a tap. Pointer positions are turned into tk2d units centered
 * on the screen so they can be compared with item positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ValnoNor.Base;

namespace ValnoNor.UI
{
	public class SB_Carousel : SB_BaseView
	{
		/// <summary>
		/// Returns the very list Setup received, so the caller and the carousel share it.
		/// </summary>
		public List<GameObject> Items { get { return items; } }
		/// <summary>
		/// Item under the pointer at the last press, or null if there was none; NotifyItemDrag
		/// reads it when an upward drag fires OnDragItem.
		/// </summary>
		public GameObject selectedItem { get { return _selectedItem; } }
		

		#region Settings
		public enum ScrollMode
		{
			INERTIA,
			STATIC
		}
		
		public ScrollMode scroll_mode = ScrollMode.INERTIA;
		
		public enum AlignmentMode
		{
			HORIZONTAL_LEFT,
			HORIZONTAL_CENTER,
			HORIZONTAL_RIGHT,
			VERTICAL_TOP,
			VERTICAL_CENTER,
			VERTICAL_BOTTOM
		}
		public AlignmentMode align_mode = AlignmentMode.HORIZONTAL_CENTER;
		
		public enum RetreivalMode
		{
			REMOVE_ITEM,
			DUPLICATE_ITEM,
			ITEM_SPECIFIC
		}
		public RetreivalMode retrieval_mode = RetreivalMode.ITEM_SPECIFIC;
		
		public enum SelectionMode
		{
			DRAG_AND_DROP,
			CLICK_SELECT
		}
		public SelectionMode select_mode = SelectionMode.DRAG_AND_DROP;
		
		public BoxCollider2D box_collider;
		
		/// <summary>
		/// Gap placed before each item in the horizontal layout, the first item included.
		/// </summary>
		public float item_spacing = 10.0f;
		/// <summary>
		/// Upward pointer travel from the press point, in tk2d units, after which a drag stops
		/// scrolling and raises OnDragItem instead.
		/// </summary>
		public float drag_distance = 20.0f;
		
		/// <summary>
		/// The two paddings shrink the collider width from the screen width and shift its center by
		/// half their difference.
		/// </summary>
		public float leftPadding = 5.0f;
		public float rightPadding = 5.0f;
		public float carouselSize = 100.0f;	//height for horizontal carousel
		public float contentSize = 80.0f;	//maximum item height for horizontal carousel
		#endregion
		
		#region Events
		public delegate void OnSelectItemEvent(GameObject objectReference);
		public event OnSelectItemEvent OnSelectItem;
		
		public delegate void OnDragItemEvent(GameObject objectReference);
		public event OnDragItemEvent OnDragItem;
		
		public delegate void OnSelectDuplicateItemEvent(GameObject objectReference);
		public event OnSelectDuplicateItemEvent OnSelectDuplicateItem;
		
		public delegate void OnDragDuplicateItemEvent(GameObject objectReference);
		public event OnDragDuplicateItemEvent OnDragDuplicateItem;
		
		public delegate void OnSelectRemovableItemEvent(GameObject objectReference);
		public event OnSelectRemovableItemEvent OnSelectRemovableItem;
		
		public delegate void OnDragRemovableItemEvent(GameObject objectReference);
		public event OnDragRemovableItemEvent OnDragRemovableItem;
		
		public delegate void OnMouseReleasedEvent ();
		public event OnMouseReleasedEvent OnMouseReleased;
		
		public delegate void OnMouseMovedEvent ();
		public event OnMouseMovedEvent OnMouseMoved;
		
		public delegate void OnMousePressedEvent ();
		public event OnMousePressedEvent OnMousePressed;
		
		#endregion


		#region Private Members
		
		private float _scrollPosition = 0;
		/// <summary>
		/// Multiplier applied to _scrollSpeed on each frame of inertia.
		/// </summary>
		private float _scrollFriction = 0.99f;
		/// <summary>
		/// Content x movement per frame in tk2d units; the drag leaves the last frame's delta here
		/// as release momentum.
		/// </summary>
		private float _scrollSpeed = 0;
		/// <summary>
		/// Set once the content passes a bound; it keeps the movement coroutine running until the
		/// content springs back.
		/// </summary>
		private bool _scrollOutOfBounds = false;
		private float _scrollAcceleration = 0.5f;
		private bool _scrollingStopped = true;
		
		private float _lastX = 0;
		private float _currentX = 0;
		
		private GameObject leftMask;
		private GameObject rightMask;
		private GameObject contentObject;
		private tk2dSlicedSprite backgroundImage;
		private Vector3 _contentPosition;
		private Vector3 _startPosition;
		private Vector3 _currentPosition;
		private Vector3 _lastPosition;

		private float _contentSize = 0;
		private float _barSize = 0;
		
		/// <summary>
		/// _rightBound is the lowest content x, with the row scrolled fully left, and _leftBound is
		/// the highest; when the row fits inside the collider both equal the centered position, so
		/// it cannot scroll.
		/// </summary>
		private float _rightBound;
		private float _leftBound;
		/// <summary>
		/// How far the content may be dragged past either bound before ConstrainContent clamps it.
		/// </summary>
		private float _boundPadding = 50;

		private bool _isDragging = false;

		List<GameObject> items;
		
		private GameObject _selectedItem;
		
		private float _halfWidth;
		private float _halfHeight;
		
		/// <summary>
		/// Screen pixels per tk2d unit on each axis, used to turn Input.mousePosition into tk2d
		/// units.
		/// </summary>
		private float _unityToTK2DScaleX;
		private float _unityToTK2DScaleY;
		#endregion
		
		#region Initialize
		protected  virtual void Awake ()
		{

			// Needs a tk2dCamera instance and a "Content" child when this runs; the "Background"
			// child is optional.
			_unityToTK2DScaleX = Screen.width / tk2dCamera.Instance.ScreenExtents.size.x;
			_unityToTK2DScaleY = Screen.height / tk2dCamera.Instance.ScreenExtents.size.y;
			
			// Half the camera extents, subtracted from converted pointer positions so the hit
			// tests compare a screen-centered point against item world positions.
			_halfWidth = tk2dCamera.Instance.ScreenExtents.size.x/2;
			_halfHeight = tk2dCamera.Instance.ScreenExtents.size.y/2;
			
			contentObject = transform.Find("Content").gameObject;
			
			if(transform.Find("Background") != null)
			{
				backgroundImage = transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			}
			
			trace("screen width: " + Screen.width +" tkCam width: " + tk2dCamera.Instance.ScreenExtents.size.x + 
			                       " tkCam SEwidth: " + tk2dCamera.Instance.ScreenExtents.width);
		}
		
		/// <summary>
		/// Destroys any previous items, then adopts the new list without copying it, reparents each
		/// item under the content and lays the row out; box_collider must already be assigned.
		/// </summary>
		public  void Setup (List<GameObject> newItems)
		{
			ClearList();

			items = newItems;
			
			foreach(GameObject go in items)
			{
				go.transform.parent = contentObject.transform;
			}
			
			SetupCarousel();
			
			// Captured after the layout has centered the content, so the first drag starts from
			// there.
			_contentPosition = contentObject.transform.position;
			
			_scrollPosition = _contentPosition.x;
		}
		#endregion
		
		#region Public Functions

		/// <summary>
		/// Selects every item whose spriteName matches and deselects the rest; objects without
		/// SB_CarouselItem are skipped, and if none match, all end up deselected.
		/// </summary>
		public void SetSelectedItem(string selectedItem)
		{
			for(int i=0; i<items.Count; i++)
			{
				SB_CarouselItem carouselItem = items[i].GetComponent<SB_CarouselItem>();
				
				if(carouselItem == null)
				{
					continue;
				}
				
				if(carouselItem.spriteName == selectedItem)
				{
					carouselItem.isSelected = true;
				}else
				{
					carouselItem.isSelected = false;
				}
			}
		}
		
		/// <summary>
		/// Like the other Add and Remove calls, this needs the list from Setup and lays out the
		/// whole row again.
		/// </summary>
		public void AddObject(GameObject objectReference)
		{
			items.Add(objectReference);
			objectReference.transform.parent = contentObject.transform;
			UpdateCarouselContent();
		}
		
		public void AddObjectAt(GameObject objectReference, int index)
		{
			items.Insert(index, objectReference);
			objectReference.transform.parent = contentObject.transform;
			UpdateCarouselContent();

		}
		
		/// <summary>
		/// The removed object is neither destroyed nor unparented; it just stops taking part in
		/// layout and hit tests.
		/// </summary>
		public void RemoveObject(GameObject objectReference)
		{
			items.Remove(objectReference);
			UpdateCarouselContent();
		}
		
		public void RemoveObjectAt(int index)
		{
			items.RemoveAt(index);
			UpdateCarouselContent();
		}
		
		public void AddObjects(List<GameObject> objectList)
		{
			for(int i=0; i < objectList.Count; i++)
			{
				items.Add(objectList[i]);
				objectList[i].transform.parent = contentObject.transform;
			}
			UpdateCarouselContent();
		}
		
		/// <summary>
		/// Destroys every item, which Unity carries out at the end of the frame, empties the list
		/// and puts the content back at x 0. Does nothing before the first Setup.
		/// </summary>
		public void ClearList()
		{
			if(items == null)
			{
				return;
			}
			
			foreach (GameObject go in items)
			{
				Destroy(go);
			}
			
			items.Clear();
			
			Vector3 resetContentPos = contentObject.transform.position;
			resetContentPos.x = 0;
			contentObject.transform.position = resetContentPos;
		}
		
		public void ShowNext ()
		{

		}
		
		public void ShowPrev ()
		{

		}
		#endregion
		#region Private Functions
		
		/// <summary>
		/// Sizes the collider to the native screen width minus both paddings and to carouselSize in
		/// height, then lays the items out. Example: a width of 1024 with a left padding of 20 and
		/// a right padding of 10 gives a collider 994 wide, centered at x 5.
		/// </summary>
		private void SetupCarousel ()
		{
			float width = 0;
			float height = 0;

			float screenWidth = tk2dCamera.Instance.NativeScreenExtents.width;
			float width1 = screenWidth - (leftPadding + rightPadding);
			float maskSize = leftPadding;

			Vector2 collider_offset = box_collider.center;
			Vector2 collider_size = box_collider.size;
			
			collider_size.x = width1;
			collider_offset.x = leftPadding/2-rightPadding/2;
			
			collider_size.y = carouselSize;
			
			box_collider.size = collider_size;
			box_collider.center = collider_offset;
			
			UpdateCarouselContent();
		}
		
		
		/// <summary>
		/// The three horizontal modes share one layout; left, center and right are not told apart
		/// here.
		/// </summary>
		private void UpdateCarouselContent ()
		{
			switch(align_mode)
			{
				case AlignmentMode.HORIZONTAL_LEFT:
				case AlignmentMode.HORIZONTAL_CENTER:
				case AlignmentMode.HORIZONTAL_RIGHT:
					UpdateHorizontalCarousel();
					break;
				case AlignmentMode.VERTICAL_TOP:
				case AlignmentMode.VERTICAL_CENTER:
				case AlignmentMode.VERTICAL_BOTTOM:
					UpdateVerticalCarousel();
					break;
			}
		}
		
		/// <summary>
		/// Places items left to right, each center one spacing plus both half-widths after the
		/// previous one. Example: half-widths 20 and 15 with spacing 10 put the centers at 30 and
		/// 75 and give a content size of 90, after which the content moves to x -45 to center the
		/// row.
		/// </summary>
		private void UpdateHorizontalCarousel ()
		{
			_contentSize = 0;

			int index;

			float xpos = 0;
			float prevSize = 0;
			float firstItemSize = -1;
			
			for(index=0; index < items.Count; index++)
			{
				GameObject go = items[index].gameObject;

				tk2dSprite ss = go.GetComponent<tk2dSprite>();
				// Items on layer 2 that carry their own tk2dSprite are left out; layer 2 items
				// built from child sprites are still laid out.
				if(go.layer != 2 || ss == null)
				{
					SetMaximumHeight(go, contentSize);
					
					float objectWidth = GetObjectWidth(go)/2;

					
					Vector3 itemPosition = go.transform.position;
					
					itemPosition.z = contentObject.transform.position.z;
					itemPosition.y = contentObject.transform.position.y;

					itemPosition.x = xpos + prevSize + objectWidth + item_spacing;

					if(firstItemSize < 0)
					{
						firstItemSize = objectWidth;
					}

					prevSize = objectWidth;
					xpos = itemPosition.x;
					
					// The row is laid out from the content's own x, wherever it sits now.
					go.transform.position = itemPosition + new Vector3(contentObject.transform.position.x, 0, 0);
					

					_contentSize = xpos + prevSize;
				}
			}
			
			Vector3 pos = contentObject.transform.position;
			pos.x = -(_contentSize/2);
			print ("content size:" + _contentSize);
			
			// Example for a long row: a collider 300 wide centered at 0 with content 500 wide
			// gives _rightBound -350 and _leftBound -150, and the content x moves between them.
			if(_contentSize < box_collider.size.x)
			{
				_rightBound = pos.x;
				_leftBound = pos.x;
			}
			else
			{
				float offset = box_collider.center.x;
				float hsize = box_collider.size.x/2;
				
				_rightBound = hsize+offset - _contentSize;
				_leftBound = -(hsize-offset);
			}
			
			contentObject.transform.position = pos;
		}
		
		/// <summary>
		/// Scales sprites down so the height fits contentSize, never up. An item without its own
		/// sprite is measured by its tallest child, and one factor goes to every child sprite.
		/// Example: a height of 120 with contentSize 80 gives a scale of 0.667. Logs and returns
		/// when no sprite is found.
		/// </summary>
		void SetMaximumHeight(GameObject g, float contentSize)
		{
			tk2dSprite ss = g.GetComponent<tk2dSprite>();
			
			float height = 0;
			
			bool useChildStuff = false;
			
			if(ss == null)
			{
				//get bounds from children
				tk2dSprite[] children = g.GetComponentsInChildren<tk2dSprite>();

				if(children == null)
				{
					Debug.Log ("[SB_Carousel] tk2dSprite not found on gameObject");
					return;
				}
				
				if(children.Length <= 0)
				{
					Debug.Log ("[SB_Carousel] tk2dSprite not found on gameObject");
					return;
				}
				
				float heightChild = 0;

				foreach(tk2dSprite child in children)
				{
					if(child.GetBounds().size.y > heightChild)
					{
						heightChild = child.GetBounds().size.y;
					}
				}
				
				height = heightChild;
				
				useChildStuff = true;
			}
			
			float size = 0;
			
			if(useChildStuff)
			{
				size = height;
			}
			else
			{
				size = ss.GetBounds().size.y;
			}
			
			if(size > contentSize)
			{
				// From here the variable holds a scale factor, not a height.
				size = contentSize/size;

				if(useChildStuff)
				{
					foreach(tk2dSprite child in g.GetComponentsInChildren<tk2dSprite>())
					{
						child.scale = new Vector3(size, size, 1);
					}
				}
				else
				{
					ss.scale = new Vector3(size, size, 1);
				}
			}
		}
		
		/// <summary>
		/// Full width of the item's own sprite, or of its widest child sprite, and 0 when it has
		/// none; the layout halves this.
		/// </summary>
		private float GetObjectWidth (GameObject g)
		{
			float w = contentSize;

			tk2dSprite ss = g.GetComponent<tk2dSprite>();
			
			if(ss == null)
			{
				//get bounds from children
				tk2dSprite[] children = g.GetComponentsInChildren<tk2dSprite>();
				
				if(children == null)
				{
					Debug.Log ("[SB_Carousel] tk2dSprite not found on gameObject");
					return 0;
				}
				
				if(children.Length <= 0)
				{
					Debug.Log ("[SB_Carousel] tk2dSprite not found on gameObject");
					return 0;
				}
				
				float widthChild = 0;
				
				for(int i=0; i < children.Length; i++)
				{
					tk2dSprite child = children[i];
					if(child.GetBounds().size.x > widthChild)
					{
						widthChild = child.GetBounds().size.x;
					}
				}
				
				w = widthChild;
			}
			else
			{
				w = ss.GetBounds().size.x;
			}
			
			return w;
		}
		
		private void UpdateVerticalCarousel ()
		{
			
		}

		#region Mouse/Touch Input
		
		/// <summary>
		/// The pointer position is converted to tk2d units before anything else reads it.
		/// </summary>
		void OnMouseDown ()
		{
			_startPosition = Input.mousePosition;
			
			_startPosition.x /= _unityToTK2DScaleX;
			_startPosition.y /= _unityToTK2DScaleY;

			_lastPosition = _startPosition;

			_isDragging = true;
			
			
			// StartCoroutine runs the drag loop up to its first yield right away, so
			// _currentPosition is current even for a tap with no movement.
			StartCoroutine("UpdateCarouselDrag");
			
			// Cleared so the hit test below picks a fresh item; when several overlap the point,
			// the last one in list order wins.
			_selectedItem = null;

			// A press takes the content over from any inertia or spring-back still running.
			StopCoroutine("UpdateCarouselMovement");

			CheckItemSelected();
		}
		
		void OnMouseDrag ()
		{
			if(OnMouseMoved != null) OnMouseMoved();
		}
		
		void OnMouseUp ()
		{
			// The drag coroutine sees this on its next frame and exits.
			_isDragging = false;
			
			// Inertia runs only when there is leftover speed or an overshoot.
			if(_scrollSpeed != 0 || _scrollOutOfBounds)
			{
				StartCoroutine("UpdateCarouselMovement");
			}

			float xVal = _startPosition.x - _currentPosition.x;
			float yVal = _startPosition.y - _currentPosition.y;

			float distance = Mathf.Sqrt(xVal * xVal + yVal * yVal);
			
			// A total pointer travel of 25 tk2d units or less counts as a tap.
			if(Mathf.Abs ( distance ) <= 25 ) 
			{
				FindClickedItem();
			}
			
			
			if(OnMouseReleased != null) 
			{
				print ("call release");
				OnMouseReleased();
			}

		}
		#endregion
		/// <summary>
		/// Finds the clicked item.
		/// </summary>
		void FindClickedItem()
		{
			// Raises OnSelectDuplicateItem for every item under the release point, so overlapping
			// items each fire.
			for(int i=0; i < items.Count; i++)
			{
				
				GameObject item = items[i];

				float xVal = _currentPosition.x - _halfWidth;
				float yVal = _currentPosition.y - _halfHeight;
				
				if( CheckCollision( item, xVal, yVal ) )
				{
					if(OnSelectDuplicateItem != null)
					{
						OnSelectDuplicateItem(item);
					}
				}
			}
		}
		
		void CheckItemSelected()
		{
			
			for(int i=0; i < items.Count; i++)
			{
				GameObject item = items[i];
				SB_CarouselItem si = item.GetComponent<SB_CarouselItem>();
				
				float xVal = _startPosition.x - _halfWidth;
				float yVal = _startPosition.y - _halfHeight;

				if( CheckCollision( item, xVal, yVal ) )
				{
					_selectedItem = item;
				}
			}
		}
		
		/// <summary>
		/// Public circle test; the point must be in the same screen-centered tk2d units as the
		/// item's world position.
		/// </summary>
		public bool CheckCollision( GameObject g, float xpos, float ypos )
		{
			if( g.layer == 2 ) // Hidden Layer
			{
				return false;
			}
			
			tk2dSprite _spr = g.GetComponent<tk2dSprite>();
			
			
			// Uses a circle whose radius is half the sprite height. An item without its own
			// tk2dSprite uses its tallest child sprite, as the layout does.
			float height = 0;
			if(_spr != null) height = _spr.GetBounds().size.y;
			else foreach(tk2dSprite child in g.GetComponentsInChildren<tk2dSprite>())
			{
				if(child.GetBounds().size.y > height) height = child.GetBounds().size.y;
			}
			float radius = height/2;
			Vector3 position = g.transform.position;
			float xValue = xpos - position.x;
			float yValue = ypos - position.y;
			

			float dist = Mathf.Sqrt( (xValue*xValue) + (yValue*yValue) );
			
			if (dist < radius) 
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Each frame while the pointer is held, adds the pointer's x change since the last frame
		/// to the content, clamps it, and records that change as the speed.
		/// </summary>
		IEnumerator UpdateCarouselDrag ()
		{
			
			while(_isDragging)
			{
				//find the current position along the (x)coordinates
				_contentPosition = contentObject.transform.position;

				_currentPosition = Input.mousePosition;
				
				_currentPosition.x /= _unityToTK2DScaleX;
				_currentPosition.y /= _unityToTK2DScaleY;
				
				_scrollPosition = _currentPosition.x - _lastPosition.x;
				
				_contentPosition.x += _scrollPosition;
				
				// Once set, the flag stays set for the rest of the drag, so the release starts the
				// spring-back.
				if(_contentPosition.x < _rightBound)
				{
					_scrollOutOfBounds = true;
				}
				else if(_contentPosition.x > _leftBound)
				{
					_scrollOutOfBounds = true;
				}
				
				ConstrainContent();

				
				// Only upward travel counts, since screen y grows upward; the loop then ends and
				// the content stops following the pointer.
				if((_currentPosition.y - _startPosition.y) > drag_distance)
				{
					NotifyItemDrag();
					_isDragging = false;
				}
				
				contentObject.transform.position = _contentPosition;
				
				
				
				_scrollSpeed = _currentPosition.x - _lastPosition.x;
				
				_lastPosition = _currentPosition;
				
				yield return null;
			}
		}
		
		/// <summary>
		/// Continues from _contentPosition as the drag left it, and each frame either coasts or
		/// springs back until both the speed and the overshoot are cleared.
		/// </summary>
		IEnumerator UpdateCarouselMovement ()
		{
			
			while(_scrollSpeed != 0 || _scrollOutOfBounds)
			{
				if(_scrollSpeed != 0)
				{
					_contentPosition.x += _scrollSpeed;
					
					// Example: a release speed of 10 per frame falls to 0.2 after about 390 frames
					// and covers about 980 units, unless the clamp stops it first.
					_scrollSpeed *= _scrollFriction;
					
					
					if(Mathf.Abs(_scrollSpeed) <= 0.2f)
					{
						StopScrolling();
					}
					
					if(_contentPosition.x < _rightBound || _contentPosition.x > _leftBound)
					{
						_scrollOutOfBounds = true;
					}
				}

				
				if(_scrollOutOfBounds)
				{
						ConstrainContent();
					
						if(_contentPosition.x < _rightBound)
						{
							// The spring-back moves 5% of the remaining gap per frame; 40 units
							// past the bound gives a speed of 2, applied on the next frame through
							// the coasting branch.
							_scrollSpeed = (_rightBound - _contentPosition.x)*0.05f;
							// Stops within 1 unit of the bound, not exactly on it.
							if(_contentPosition.x > _rightBound - 1)
							{
								StopScrolling();
							}
						}
						else if(_contentPosition.x > _leftBound)
						{
							_scrollSpeed = (_leftBound - _contentPosition.x)*0.05f;
							if(_contentPosition.x < _leftBound + 1)
							{
								StopScrolling();
							}
						}
						else
						{
							// Already inside the bounds, so nothing is left to correct.
							StopScrolling();
						}
						
				}
				
				contentObject.transform.position = _contentPosition;
				
				yield return null;
			}
		}
		
		void StopScrolling()
		{
			_scrollOutOfBounds = false;
			_scrollSpeed = 0;
		}
		
		/// <summary>
		/// Clamps the content to its bounds widened by _boundPadding, and zeroes the speed only
		/// when it points further out, so speed back toward the row survives.
		/// </summary>
		void ConstrainContent()
		{
			if(_contentPosition.x < _rightBound-_boundPadding)
			{
				_contentPosition.x = _rightBound-_boundPadding;
				if(_scrollSpeed < 0)
				{
					_scrollSpeed = 0;
				}
			}
			else if(_contentPosition.x > _leftBound+_boundPadding)
			{
				_contentPosition.x = _leftBound+_boundPadding;
				if(_scrollSpeed > 0)
				{
					_scrollSpeed = 0;
				}
			}
		}

		void NotifyItemSelect()
		{
			if(_selectedItem != null && OnSelectItem != null)
			{
				OnSelectItem(_selectedItem);
			}
		}
		
		void NotifyItemDrag()
		{
			if(_selectedItem != null && OnDragItem != null)
			{
				OnDragItem(_selectedItem);
			}
		}
		#endregion
		
		#region Utility Funcitons
		
		private int GetCarouselSize()
		{
			if(items == null)
			{
				return 0;
			}
			return items.Count;
		}
		
		void trace(string message)
		{
			Debug.Log ("[SB_Carousel] " + message);
		}
		#endregion
		
		protected  virtual void OnDestroy ()
		{
			// Clearing also empties the list the caller passed to Setup, since it is the same
			// object; dropping the events releases their subscribers.
			if(items != null) { items.Clear(); items = null; }
			
			OnSelectItem = null;
			OnDragItem = null;
			OnDragDuplicateItem = null;
			OnSelectDuplicateItem = null;
			OnDragRemovableItem = null;
			OnSelectRemovableItem = null;
			OnMouseReleased = null;
			OnMouseMoved = null;
			OnMousePressed = null;
		}
	}
}
