/*
 * Lays out sprite items end to end in one horizontal or vertical strip under a generated "Content"
 * object, and lets the user scroll the strip by dragging. Mouse input arrives from each item
 * through HandleCarouselItem. That method records the pressed item and forwards the input to the
 * carousel's own press, release, drag and exit handlers, which raise the carousel events. Setup,
 * AddItemAt and RemoveItemAt change _items and then call PositionContentItems.
 * PositionContentItems places the items and calls PositionContentHolder, which centres short
 * content or enables dragging for long content. Start must run before Setup or ClearList, because
 * those use the content holder and collider that Start creates.
 */
using System.Collections.Generic;
using UnityEngine;
using ValnoNor.Base;

namespace ValnoNor.UI.Carousel
{
	public class SB_Carousel2 : SB_BaseView
	{
		public enum AlignmentMode
		{
			HORIZONTAL,
			VERTICAL
		}

		public delegate void CarouselEventDelegate(SB_Carousel2 carousel, string eventType);

		public event CarouselEventDelegate OnPress;
		public event CarouselEventDelegate OnRelease;
		public event CarouselEventDelegate OnOver;
		public event CarouselEventDelegate OnOut;
		public event CarouselEventDelegate OnMouseMove;
		public event CarouselEventDelegate OnDragStart;
		public event CarouselEventDelegate OnDragging;
		public event CarouselEventDelegate OnDragFinished;
		public event CarouselEventDelegate OnChanged;

		public delegate void CarouselItemEventDelegate(SB_Carousel2 carousel, ICarouselItem2 item, string eventType);

		public event CarouselItemEventDelegate OnItemClicked;
		public event CarouselItemEventDelegate OnItemDragging;
		public event CarouselItemEventDelegate OnItemReleased;


		public const string MOUSE_DOWN		= "MouseDown";
		public const string MOUSE_UP		= "MouseUp";
		public const string MOUSE_OVER		= "MouseOver";
		public const string MOUSE_OUT		= "MouseOut";
		public const string MOUSE_MOVE		= "MouseMove";
		public const string DRAG_START		= "DragStart";
		public const string DRAGGING		= "Dragging";
		public const string DRAG_FINISHED	= "DragFinished";
		public const string CHANGE			= "Change";

		public AlignmentMode	alignment;
		public float			carouselSize	= 100f;
		public float			itemSpacing		= 10f;
		public float			maxItemSize		= 80f;
		public CarouselColliderInsets colliderInsets;

		private bool				_isActive			= true;
		/// <summary>
		/// Setup keeps the caller's list reference, so ClearList and the add and remove methods
		/// change that same list.
		/// </summary>
		private List<ICarouselItem2>	_items				= null;
		private GameObject			_contentHolder		= null;
		private BoxCollider2D		_collider			= null;
		private bool				_isPressed			= false;
		private Vector3				_startDragVector	= Vector3.zero;
		private Vector3				_currentDragVector	= Vector3.zero;
		private float				_distance			= 0f;
		private float				_distanceDragged	= 0f;
		private bool				_dragging			= false;
		private bool				_draggingEnabled	= true;
		private Vector3				_mouseDownAtPos		= Vector3.zero;
		private Vector3				_contentHolderStartVector = Vector3.zero;
		/// <summary>
		/// Position of the content holder along the strip axis at the last layout, release or exit.
		/// A drag adds the pointer offset to this value.
		/// </summary>
		private float				_scrollPosition		= 0f;
		/// <summary>
		/// Length of the laid-out items along the strip axis. It includes the gaps between items
		/// but not a gap after the last one.
		/// </summary>
		private float				_contentHolderSize	= 0f;
		/// <summary>
		/// Item pressed through HandleCarouselItem. It is cleared on release, or once CheckItemDrag
		/// reports that the item was dragged out.
		/// </summary>
		private ICarouselItem2			_currentItem		= null;

		protected override void Start()
		{
			base.Start();

			_contentHolder = new GameObject("Content");
			// Items are parented to this holder, so moving the holder scrolls all of them
			// together.
			_contentHolder.transform.parent		= transform;
			_contentHolder.transform.position	= transform.position;

			SetupCollider();
		}

		/// <summary>
		/// Is the carousel active (it ignores interaction from the user if false).
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is active; otherwise, <c>false</c>.
		/// </value>
		public bool isActive
		{
			get { return _isActive; }
			set
			{
				_isActive = value;
				OnChange();
			}
		}

		/// <summary>
		/// Along the strip axis, the collider spans the screen size minus both insets; across it,
		/// the collider spans carouselSize. Its centre shifts by half the inset difference: for
		/// example, left 40 and right 0 give center.x 20.
		/// </summary>
		private void SetupCollider()
		{
			_collider = transform.GetComponent<BoxCollider2D>();

			if (_collider == null)
				_collider = transform.gameObject.AddComponent<BoxCollider2D>();

			Vector2 size	= _collider.size;
			Vector2 center	= _collider.center;

			if (alignment == AlignmentMode.HORIZONTAL)
			{
				size.x	= Screen.width - colliderInsets.left - colliderInsets.right;
				size.y	= carouselSize;

				center.x = (colliderInsets.left / 2f ) - (colliderInsets.right / 2f);
			}
			else
			{
				size.x	= carouselSize;
				size.y	= Screen.height - colliderInsets.top - colliderInsets.bottom;

				center.y = (colliderInsets.top / 2f ) - (colliderInsets.bottom / 2f);
			}

			_collider.size = size;
			_collider.center = center;

			// Unity sends no mouse messages for a disabled collider, so the handlers below run
			// when HandleCarouselItem calls them. The collider's size still feeds GetColliderSize
			// and the drag limits.
			_collider.enabled = false;
		}

		protected virtual void Update()
		{
			base.Update();
		}

		private Vector3 GetCurrentMouseVector()
		{
			return Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}

		private float GetColliderSize()
		{
			if (alignment == AlignmentMode.HORIZONTAL)
				return _collider.size.x;
			else
				return _collider.size.y;
		}

		/// <summary>
		/// CheckItemDrag runs first, so pulling the pressed item off the strip is reported before
		/// any scrolling. Scrolling starts on the first call where the pointer differs at all from
		/// the press point. It also requires a press and _draggingEnabled.
		/// </summary>
		private void OnMouseDrag()
		{
			if (!_isActive) return;

			CheckItemDrag();


			if (OnMouseMove != null) OnMouseMove(this, MOUSE_MOVE);

			if (!_draggingEnabled || !_isPressed) return;

			if (!_dragging && GetCurrentMouseVector() != _mouseDownAtPos)
			{
				_dragging = true;
				if (OnDragStart != null) OnDragStart(this, DRAG_START);
			}

			if (_dragging)
			{
				UpdateDraggingCarousel();
				if (OnDragging != null) OnDragging(this, DRAGGING);
			}
		}

		/// <summary>
		/// Records the world-space press point, which is the origin for both the scroll offset and
		/// the drag-out test. OnItemClicked fires only when the press came through an item.
		/// </summary>
		private void OnMouseDown()
		{
			if (!isActive) return;

			_isPressed = true;

			_mouseDownAtPos = GetCurrentMouseVector();

			if (OnPress != null) OnPress(this, MOUSE_DOWN);
			if (_currentItem != null && OnItemClicked != null) OnItemClicked(this, _currentItem, MOUSE_DOWN);
		}

		/// <summary>
		/// Saving the holder position as _scrollPosition makes the next drag continue from where
		/// this one stopped. OnItemReleased fires only if _currentItem was not cleared by a
		/// drag-out.
		/// </summary>
		private void OnMouseUp()
		{
			if (!_isActive) return;

			_isPressed = false;

			if (_dragging)
			{
				_dragging = false;
				if (OnDragFinished != null) OnDragFinished(this, DRAG_FINISHED);
			}

			UpdateCurrentScrollPosition();

			if (OnRelease != null) OnRelease(this, MOUSE_UP);
			if (_currentItem != null && OnItemReleased != null) OnItemReleased(this, _currentItem, MOUSE_UP);

		}

		/// <summary>
		/// Leaving is handled like a release: the press and drag end and the scroll position is
		/// saved. No release events are raised.
		/// </summary>
		private void OnMouseExit()
		{
			if (!isActive) return;

			if (_isPressed)
			{
				_isPressed = false;
			}

			if (_dragging)
			{
				_dragging = false;
				if (OnDragFinished != null) OnDragFinished(this, DRAG_FINISHED);
			}

			UpdateCurrentScrollPosition();

			if (OnOut != null) OnOut(this, MOUSE_OUT);
		}

		private void OnChange()
		{
			if (OnChanged != null) OnChanged(this, CHANGE);
		}

		public List<ICarouselItem2> Items
		{
			get { return _items; }
		}

		/// <summary>
		/// Setup carousel with CarouselItems.
		/// </summary>
		/// <param name="items">A List of ICarouselItems.</param>
		public void Setup(List<ICarouselItem2> items)
		{
			ClearList();
			_items = items;

			// Every entry must be an SB_CarouselItem2; otherwise this cast throws
			// InvalidCastException.
			foreach (SB_CarouselItem2 item in _items)
				JoinItem(item);

			PositionContentItems();
		}

		/// <summary>
		/// Subscribes an item to the carousel's handlers and scales it to fit the strip.
		/// </summary>
		private void JoinItem(SB_CarouselItem2 item)
		{
			item.OnPress 		+= HandleCarouselItem;
			item.OnRelease		+= HandleCarouselItem;
			item.OnDragging		+= HandleCarouselItem;
			item.OnOut			+= HandleCarouselItem;

			// A horizontal strip limits item height and a vertical strip limits width. For
			// example, height 160 with maxItemSize 80 gives scale 0.5. This must precede layout,
			// because the item's width and height include its local scale.
			if (alignment == AlignmentMode.HORIZONTAL)
			{
				if (item.height > maxItemSize)
					SetItemScale(item.gameObject, (maxItemSize / item.height));
			}
			else
			{
				if (item.width > maxItemSize)
					SetItemScale(item.gameObject, (maxItemSize / item.width));
			}
		}

		private void HandleCarouselItem(ICarouselItem2 item, string eventType)
		{
			switch (eventType)
			{
				case MOUSE_DOWN:
					// Set before OnMouseDown runs, so OnItemClicked receives this item.
					_currentItem = item;

					OnMouseDown();  // hack hack hack
					print("item: " + item.spriteName);
					break;

				case MOUSE_UP:
					// Runs before _currentItem is cleared, so OnItemReleased still sees the item.
					OnMouseUp();  // hack hack hack
					_currentItem = null;
					break;

				case DRAGGING:
					OnMouseDrag();  // hack hack hack
					break;

				case MOUSE_OUT:
					OnMouseExit();  // hack hack hack
					break;
			}
		}

		/// <summary>
		/// Renumbers the items and places each one centred in its slot, starting from the holder's
		/// position. Example, horizontal with widths 50 and 30, spacing 10 and holder at x 0: the
		/// items land at 25 and 75, and the size is 90 once the trailing spacing is removed. An
		/// empty list leaves the size at minus itemSpacing.
		/// </summary>
		protected virtual void PositionContentItems()
		{
			_contentHolderSize = 0f;

			for (int i = 0; i < _items.Count; i++)
			{
				var item = _items[i];
				item.index = i;
				item.gameObject.transform.parent = _contentHolder.transform;

				var pos = _contentHolder.transform.position;

				if (alignment == AlignmentMode.HORIZONTAL)
				{
					pos.x += _contentHolderSize + (item.width / 2);
					_contentHolderSize += item.width;
				}
				else
				{
					pos.y += _contentHolderSize + (item.height / 2);
					_contentHolderSize += item.height;
				}

				item.gameObject.transform.position = pos;
				_contentHolderSize += itemSpacing;
			}

			_contentHolderSize -= itemSpacing;

			PositionContentHolder();
		}

		/// <summary>
		/// Sets x and y scale as absolute values and leaves z unchanged.
		/// </summary>
		private void SetItemScale(GameObject item,float scale)
		{
			var scaler = item.transform.localScale;
			scaler.x = scale;
			scaler.y = scale;

			item.transform.localScale = scaler;
			
		}

		/// <summary>
		/// Content shorter than the collider is centred on the collider centre and dragging is
		/// turned off. For example, size 90 with center.x 0 puts the holder at -45, so the items
		/// span -45 to 45. Otherwise the holder moves back by half the collider plus one spacing,
		/// and dragging is turned on.
		/// </summary>
		private void PositionContentHolder()
		{
			var pos = (Vector2)_contentHolder.transform.position;

			if (_contentHolderSize < GetColliderSize())
			{
				if (alignment == AlignmentMode.HORIZONTAL)
					pos.x = -((_contentHolderSize / 2) - _collider.center.x);
				else
					pos.y = -((_contentHolderSize / 2) - _collider.center.y);

				_draggingEnabled = false;
			}
			else
			{
				if (alignment == AlignmentMode.HORIZONTAL)
					pos.x = -((_collider.size.x / 2) + itemSpacing);
				else
					pos.y = -((_collider.size.y / 2) + itemSpacing);
				
				_draggingEnabled = true;
			}

			_contentHolder.transform.position = pos;
			// This start position is the upper drag limit and the base of the lower limit in
			// UpdateDraggingCarousel.
			_contentHolderStartVector = _contentHolder.transform.position;

			UpdateCurrentScrollPosition();
		}

		private void UpdateCurrentScrollPosition()
		{
			if (alignment == AlignmentMode.HORIZONTAL)
				_scrollPosition = _contentHolder.transform.position.x;
			else
				_scrollPosition = _contentHolder.transform.position.y;
		}

		/// <summary>
		/// Destroys every item's GameObject and empties the list. It then resets the holder to 0 on
		/// the strip axis and keeps its other axes.
		/// </summary>
		public void ClearList()
		{
			if (_items == null) return;

			foreach (ICarouselItem2 item in _items)
			{
				Destroy(item.gameObject);
			}
			_items.Clear();

			var pos = _contentHolder.transform.position;

			if (alignment == AlignmentMode.HORIZONTAL)
				pos.x = 0;
			else
				pos.y = 0;

			_contentHolder.transform.position = pos;
			_contentHolderSize = 0;
		}

		public void SetItemEnabled(int index, bool val)
		{
			if (_items == null) return;
			// Out-of-range indexes are ignored. CheckItemDrag reads this flag to stop an inactive
			// item from being dragged out.
			if (index < 0 || index > _items.Count - 1) return;

			_items[index].IsActive = val;
		}

		public ICarouselItem2 GetItemAt(int index)
		{
			if (_items == null) return null;

			// Clamps the index: a negative index returns the first item and one past the end
			// returns the last.
			if (index < 0)
				return _items[0];

			if (index > _items.Count - 1)
				return _items[_items.Count-1];

			return _items[index];
		}

		public void AddItemAt(ICarouselItem2 item, int index)
		{
			if (_items == null) return;

			// List.Insert throws ArgumentOutOfRangeException for an index below 0 or above Count.
			// The other index methods ignore or clamp such indexes instead.
			_items.Insert(index, item);

			// Joined and scaled as Setup does with its items.
			JoinItem((SB_CarouselItem2)item);

			PositionContentItems();
		}

		public void RemoveItemAt(int index)
		{
			if (_items == null) return;
			if (index < 0 || index > _items.Count - 1) return;

			// Unity's Destroy takes effect later in the frame, but the item leaves the list now,
			// so the relayout already excludes it.
			Destroy(_items[index].gameObject);
			_items.RemoveAt(index);
			PositionContentItems();
		}

		/// <summary>
		/// The new position is the pointer offset from the press point plus _scrollPosition,
		/// clamped between max (the start position) and min (start minus content size plus collider
		/// size). Example: start -410, size 1200 and collider 800 give the range -810 to -410, so
		/// the content can slide 400 units.
		/// </summary>
		private void UpdateDraggingCarousel()
		{
			var	m		= GetCurrentMouseVector();
			var pos		= _contentHolder.transform.position;

			if (alignment == AlignmentMode.HORIZONTAL)
			{
				pos.x =  ((m.x - _mouseDownAtPos.x) + _scrollPosition);

				var min = (_contentHolderStartVector.x - _contentHolderSize) + _collider.size.x;
				var max = _contentHolderStartVector.x;

				if (pos.x > max)
					pos.x = max;
				else
					if (pos.x < min)
						pos.x = min;
			}
			else
			{
				pos.y =  ((m.y - _mouseDownAtPos.y) + _scrollPosition);

				var min = (_contentHolderStartVector.y - _contentHolderSize) + _collider.size.y;
				var max = _contentHolderStartVector.y;

				if (pos.y > max)
					pos.y = max;
				else
					if (pos.y < min)
						pos.y = min;
			}

			_contentHolder.transform.position = pos;
		}

		/// <summary>
		/// Reports the pressed item once the pointer moves more than 10 units across the strip, for
		/// example from a horizontal press at y 0 to y 12. Clearing _currentItem afterwards stops
		/// repeats and suppresses OnItemReleased. An inactive item is never reported.
		/// </summary>
		private void CheckItemDrag()
		{
			if (_currentItem != null && !_currentItem.IsActive) return;

			var m = GetCurrentMouseVector();

			if (alignment == AlignmentMode.HORIZONTAL)
			{
				if (_currentItem !=  null && Mathf.Abs(m.y - _mouseDownAtPos.y) > 10)
				{
					print("DRAG AND DROP CONTENT!!! " + _currentItem.spriteName);
					if (OnItemDragging != null) OnItemDragging(this, _currentItem, DRAGGING);

					_currentItem = null;
				}
			}
			else
			{
				if (_currentItem !=  null && Mathf.Abs(m.x - _mouseDownAtPos.x) > 10)
				{
					print("DRAG AND DROP CONTENT!!! " + _currentItem.spriteName);
					if (OnItemDragging != null) OnItemDragging(this, _currentItem, DRAGGING);

					_currentItem = null;
				}
			}
		}

		public ICarouselItem2 CurrentItem()
		{
			return _currentItem;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			OnPress			= null;
			OnRelease		= null;
			OnOver			= null;
			OnOut			= null;
			OnMouseMove		= null;
			OnDragStart		= null;
			OnDragging		= null;
			OnDragFinished	= null;
			OnChanged		= null;
			OnItemClicked	= null;
			OnItemDragging	= null;
			OnItemReleased	= null;

			// Destroys the items still in the list after all subscribers have been dropped.
			ClearList();
			_items = null;
			_contentHolder = null;
			_collider = null;
			_currentItem = null;
		}

		/// <summary>
		/// Builds 16 items by cloning the scene object named "CarouselItem2": six material sprites,
		/// then ten pole sprites, all with sorting order 12 and this carousel's spacing.
		/// </summary>
		private List<ICarouselItem2> GetDummyCarouselItemList()
		{
			var items		= new List<ICarouselItem2>();
			var prefabItem	= GameObject.Find("CarouselItem2");

			for (int i = 0; i < 6; i++)
			{
				var go			= Instantiate(prefabItem) as GameObject;
				var carouselItem = go.GetComponent(typeof(ICarouselItem2)) as ICarouselItem2;
				carouselItem.Init("carousel/material/"+(i+1), 12, itemSpacing);
				items.Add(carouselItem);
			}

			for (int i = 0; i < 10; i++)
			{
				var go			= Instantiate(prefabItem) as GameObject;
				var carouselItem = go.GetComponent(typeof(ICarouselItem2)) as ICarouselItem2;
				carouselItem.Init("carousel/pole/" + (i+1),  12, itemSpacing);
				items.Add(carouselItem);
			}

			return items;
		}
	}
}
