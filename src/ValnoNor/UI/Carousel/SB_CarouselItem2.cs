/*
 * Wraps a tk2dSprite as a carousel entry: it sets the sprite and sorting order, and adds a box
 * collider sized to the sprite after a short wait. It re-raises Unity's mouse press, release, drag
 * and exit messages as events that carry the item and an event-type string. SB_Carousel2
 * subscribes to those events and reads width and height, which include the transform's scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ValnoNor.UI.Carousel
{
	public class SB_CarouselItem2 : MonoBehaviour, ICarouselItem2
	{
		
		public delegate void OnItemEventDelegate(ICarouselItem2 item, string eventType);

		public event OnItemEventDelegate OnPress;
		public event OnItemEventDelegate OnRelease;
		public event OnItemEventDelegate OnDragging;
		public event OnItemEventDelegate OnOut;

		public const string MOUSE_DOWN		= "MouseDown";
		public const string MOUSE_UP		= "MouseUp";
		public const string MOUSE_OUT		= "MouseOut";
		public const string DRAGGING		= "Dragging";

		protected tk2dSprite _tk2dSprite	= null;
		protected bool _locked				= false;
		protected float _spacing			= 0;
		protected object _data				= null;
		protected int _index				= 0;
		private int _sortingOrder			= 0;
		private BoxCollider2D _collider		= null;
		private bool _isPressed				= false;
		protected bool _isActive			= true;

		private string _spriteName			= string.Empty;

		public int index
		{
			get { return _index; }
			set { _index = value; }
		}

		public float width
		{
			// Needs the tk2dSprite found in Awake. The untrimmed sprite size is multiplied by
			// local scale, so the carousel's rescaling changes the laid-out width.
			get { return _tk2dSprite.GetUntrimmedBounds().size.x * transform.localScale.x; }
		}

		public float height
		{
			get { return _tk2dSprite.GetUntrimmedBounds().size.y * transform.localScale.y; }
		}

		public bool locked
		{
			get { return _locked; }
			set { _locked = value; }
		}

		public bool IsActive
		{
			get { return _isActive; }
			set { _isActive = value; }
		}

		public object data
		{
			get { return _data; }
			set { _data = value; }
		}
		
		public string spriteName
		{
			get { return _spriteName; }
		}


		GameObject ICarouselItem2.gameObject
		{
			get { return this.gameObject; }
		}

		protected virtual void Awake()
		{
			_tk2dSprite = GetComponent<tk2dSprite>();
			// Called with the empty name and order 0, so only the sorting order is applied until a
			// later Init supplies a sprite.
			Init(_spriteName, _sortingOrder, 0);
		}

		private void Start()
		{
			StartCoroutine (WaitThenSetupCollider ());
		}



		/// <summary>
		/// Each call starts another collider coroutine. SetupCollider keeps any collider that
		/// already exists, so only the first coroutine to finish adds one.
		/// </summary>
		public void Init(string spriteName, int sortingOrder = 0, float spacing = 0)
		{
			_spriteName		= spriteName;
			_sortingOrder	= sortingOrder;
			_spacing		= spacing;

			if (_tk2dSprite != null) 
			{
				if (_spriteName != string.Empty)
				{
					_tk2dSprite.SetSprite(_spriteName);
				}

				_tk2dSprite.renderer.sortingOrder = _sortingOrder;
			}

			StartCoroutine (WaitThenSetupCollider ());
		}

		protected virtual IEnumerator WaitThenSetupCollider() 
		{
			yield return new WaitForSeconds (0.1f);
			SetupCollider ();

		}

		/// <summary>
		/// With a tk2dSprite present, a new collider gets the untrimmed sprite size plus _spacing
		/// on each axis. For example, 64 by 64 with spacing 10 gives 74 by 74.
		/// </summary>
		private void SetupCollider()
		{
			_collider = transform.GetComponent<BoxCollider2D>();

			if (_collider != null) return;

			_collider = transform.gameObject.AddComponent<BoxCollider2D>();

			Vector2 size = _collider.size;
			Vector2 center = _collider.center;

			if (_tk2dSprite != null)
			{
				size = _tk2dSprite.GetUntrimmedBounds().size;

				size.x += _spacing;
				size.y += _spacing;
			}

			_collider.size = size;
			_collider.center = center;
		}

		public void OnMouseDown()
		{
			print("OnMouseDown");
			_isPressed = true;
			
			if (OnPress != null) OnPress(this, MOUSE_DOWN);
		}

		public void OnMouseUp()
		{
			print("OnMouseUp");
			_isPressed = false;
			
			if (OnRelease != null) OnRelease(this, MOUSE_UP);
		}

		public void OnMouseDrag()
		{
			if (OnDragging != null) OnDragging(this, DRAGGING);
		}

		/// <summary>
		/// The carousel handles OnOut as the end of any press or drag.
		/// </summary>
		public void OnMouseExit()
		{
			_isPressed = false;
			if (OnOut != null) OnOut(this, MOUSE_OUT);
		}

		private void OnDestroy()
		{
			OnPress		= null;
			OnRelease	= null;
			OnDragging	= null;
		}
	}
}
