/*
 * Makes a sprite that follows the pointer while dragged, then either flies back to where its first
 * drag began and destroys itself, or flies to a given point and goes idle. The states are strings
 * set through SetState, and Update moves the item in the two flying states at a velocity fixed
 * when the flight starts. A drag can be requested before Start has run, in which case Start enters
 * the dragging state. Its BoxCollider2D is resized to the sprite, and disabling it stops the
 * pointer events.
 */
using UnityEngine;
using ValnoNor.Base;
using ValnoNor.Utils;
using ValnoNor.Sound;
using ValnoNor.UI.Carousel;
using ValnoNor.Games.Common.Sprites;

namespace ValnoNor.UI
{
	public class SB_DraggableContentItem : AnimatedSprite
	{
		public const string STATE_DRAGGING = "stateDragging";
		public const string STATE_PLACING = "statePlacing";
		public const string STATE_MOVING_TO_INITIAL_POSITION = "stateMovingToInitialPosition";
		public const string STATE_MOVING_TO_FINAL_POSITION = "stateMovingToFinalPosition";
		
		public delegate void ReadyDelegate( SB_DraggableContentItem item );
		public event ReadyDelegate OnReady;
		
		public delegate void MouseDownDelegate( SB_DraggableContentItem item );
		public event MouseDownDelegate OnPress;
		
		public delegate void MouseUpDelegate( SB_DraggableContentItem item );
		public event MouseUpDelegate OnRelease;
		
		private string _spriteName = string.Empty;
		private bool _isDraggable = true;

		private bool _startDraggingOnLoad = false;
		private bool _startFunctionCalled = false;
		
		private Vector3 _startDragVector;
		private bool _startDragVectorIsSet = false;
		
		private Vector3 _currentDragVector;
		
		private Vector2 _dragOffset;
		private Vector2 _destinationVector;
		private float _distance;
		private float _vx;
		private float _vy;
		public float speed = 20f;
		private float _targetRadius = 5f;
		
		private bool _dragging = false;
		private BoxCollider2D _collider;
		
		public ICarouselItem2 SourceItem = null;
		
		public bool isDraggable
		{
			get
			{
				return _isDraggable;
			}
			set
			{
				// Unity's pointer callbacks need an enabled collider, so turning this off also
				// stops press, drag and release.
				_isDraggable = value;
				if(_collider){
					_collider.enabled = _isDraggable;
				}
			}
		}

		protected override void  Start ()
		{
			base.Start();
			
			_collider = transform.GetComponent<BoxCollider2D>();
			
			// Reapplied now that _collider is known, so the collider's state and size match values
			// set before Start.
			isDraggable = _isDraggable;
			SpriteName = _spriteName;
			
			if(_startDraggingOnLoad){
				SetState(SB_DraggableContentItem.STATE_DRAGGING);
			}
			
			_startFunctionCalled = true;
			
			// OnReady fires only after any pending drag state has been applied.
			if(OnReady != null) OnReady(this);
		}
		
		public string SpriteName
		{
			get 
			{ 
				return _spriteName; 
			}
			set 
			{
				_spriteName = value;
				
				// An empty name leaves the current sprite and collider untouched.
				if(_spriteName != string.Empty){
					ShowSprite(_spriteName);
					if(_tk2dSprite != null){
						Bounds b = _tk2dSprite.GetUntrimmedBounds();
						_collider.size = new Vector2(b.size.x, b.size.y);
						_collider.center = new Vector2(b.center.x, b.center.y);
					}
				}
			}
		}
		
		/// <summary>
		/// Before Start, the dragging state is left for Start to set; the drag itself begins at
		/// once either way.
		/// </summary>
		public void StartDraggingOnLoad()
		{
			if(!_startFunctionCalled)
			{	
				_startDraggingOnLoad = true;
			}else
			{
				SetState(SB_DraggableContentItem.STATE_DRAGGING);
			}
			
			StartDrag();
		}
		
		private void StartDrag()
		{
			// Recorded only for the first drag, so ReturnToCarousel always aims at that first
			// point.
			if(!_startDragVectorIsSet){
				_startDragVector = GetCurrentMousePos();
				_startDragVectorIsSet = true;
			}
			
			_dragging = true;

			_dragOffset = Input.mousePosition - transform.position;
		}
		
		/// <summary>
		/// Places the item at the pointer in the placing state; where it goes next is up to the
		/// caller.
		/// </summary>
		public void Release()
		{
			SetState(SB_DraggableContentItem.STATE_PLACING);

			PositionItem();
		}
		
		public void Move()
		{
			PositionItem();	
		}
		
		private void PositionItem()
		{
			_currentDragVector = GetCurrentMousePos();
			transform.position = _currentDragVector;
		}
		
		public void ReturnToCarousel()
		{
			_destinationVector = _startDragVector;
			CalculateVelocities(20f);
			// Writes the field, not the property, so the collider keeps its current state.
			_isDraggable = false;
			SetState(SB_DraggableContentItem.STATE_MOVING_TO_INITIAL_POSITION);
		}
		
		
		/// <summary>
		/// Moves to final position.
		/// </summary>
		/// <param name='pos'>
		/// Position.
		/// </param>
		public void MoveToFinalPosition(Vector2 pos)
		{
			_destinationVector = pos;
			
			CalculateVelocities(5);
			
			SetState(SB_DraggableContentItem.STATE_MOVING_TO_FINAL_POSITION);
		}
		
		/// <summary>
		/// Direction and speed come from SB_Utils and are scaled by the multiplier; the default of
		/// 0 gives no motion. The velocity is not recomputed during the flight.
		/// </summary>
		private void CalculateVelocities( float velocityMultiplier = 0 )
		{
			float angle = SB_Utils.GetAngle(transform.position, _destinationVector);
			
			Vector3 vel = SB_Utils.GetXY(speed, angle);
			
			_vx = vel.x * velocityMultiplier;
			_vy = vel.y * velocityMultiplier;
		}
		
		private Vector3 GetCurrentMousePos()
		{
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// Flattened to z 0.
			return new Vector3( pos.x, pos.y, 0 );
		}
		
		protected override void  Update ()
		{
			base.Update ();
			
			switch(_state)
			{
				case SB_DraggableContentItem.STATE_MOVING_TO_INITIAL_POSITION:
				case SB_DraggableContentItem.STATE_MOVING_TO_FINAL_POSITION:
					// Other states get no movement here.
					UpdateMoveToPosition(transform.position, Time.deltaTime);
					break;
			}		
		}
		
		protected void UpdateMoveToPosition( Vector3 pos, float dlt )
		{
			pos.x += _vx * dlt;
			pos.y += _vy * dlt;
			
			transform.position = pos;
			
			// Example: with velocities giving 400 units per second and a 0.02 s frame, the item
			// snaps once it is within 8 units.
			float distance = SB_Utils.GetDistance(transform.position, _destinationVector);
			
			// The item snaps once it is within 5 units, or within one step, so a long frame cannot
			// carry it past the destination.
			if(distance < _targetRadius || distance <= Mathf.Sqrt(_vx * _vx + _vy * _vy) * dlt)
			{
				_vx = 0;
				_vy = 0;
				
				transform.position = _destinationVector;
				
				// A return ends with the object destroyed, while a final placement goes idle.
				if(_state == SB_DraggableContentItem.STATE_MOVING_TO_INITIAL_POSITION){
					Destroy(gameObject);
				}else{
					SetState(SB_DraggableContentItem.STATE_IDLE);
				}
			}
		}
		
		private void OnMouseDown()
		{
			print("OnMouseDown " + this);
			SetState(SB_DraggableContentItem.STATE_DRAGGING);
			StartDrag();
			
			if(OnPress != null) OnPress(this);
		}
		
		private void OnMouseUp()
		{
			// OnRelease listeners see the item already at the pointer and in the placing state.
			Release();
			if(OnRelease != null) OnRelease(this);
		}
		
		private void OnMouseDrag()
		{
			// Puts the item's center on the pointer each frame; no grab offset is applied.
			Move();
		}
		
		//function for collision detection
		private void OnTriggerEnter(Collider other){
			print ("COLLIDED WITH: " + other);
		}
	}
}
