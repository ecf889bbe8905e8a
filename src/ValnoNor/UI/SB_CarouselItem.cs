/*
 * Holds one carousel entry's state and shows it by switching its tk2dSprite to spriteName plus a
 * locked, unlocked or selected suffix. Making it unavailable hides the renderer and moves it to
 * layer 2, which the carousel's layout and hit test treat as hidden. It offers two hit tests. One
 * casts a ray against stored bounds padded to a minimum size. The other uses a circle whose radius
 * shrinks with the scale set by SetMaximumHeight.
 */
using UnityEngine;
using System;

namespace ValnoNor.UI
{
	public class SB_CarouselItem : MonoBehaviour, ICarouselItem
	{
		#region Settings
		//thse values are representative of the different frames the sprite contains
		public string lockedSprite = "_locked";
		public string unlockedSprite = "_unlocked";
		public string selectedSprite = "_selected";

		/// <summary>
		/// When not empty, names a sound played on selection.
		/// </summary>
		public string selectedSoundId = string.Empty;
		#endregion
		
		public event EventHandler OnItemSelected;
		public event EventHandler OnItemDragged;
		#region Private Members
		private tk2dSprite _sprite;
		private object _data;
		private bool _isLocked;
		private string _itemID = string.Empty;
		private string _stickerID = string.Empty;
		
		public bool isSingularItem = false;
		
		private bool _unlocked = false;
		private bool _isSelected = false;
		private bool _isAvailible = false;

		/// <summary>
		/// Minimums that SetBounds applies to the stored bounds.
		/// </summary>
		private float _minimumHeight = 40; //40 pixels by default.
		private float _minimumWidth = 40;
		#endregion
		
		/// <summary>
		/// Circle hit radius before it is multiplied by _scale.
		/// </summary>
		public float hitboxRadius = 10;
		public string spriteName = "button_1";
		public string stickerName = "sticker_1";
		/// <summary>
		/// Scale last applied by SetMaximumHeight, starting at 1.
		/// </summary>
		private float _scale = 1;
		
		#region Public Functions
		/// <summary>
		/// Setup the carousel item.
		/// </summary>
		/// <param name='item_id'>
		/// Item_id.
		/// </param>
		/// <param name='sticker_id'>
		/// Sticker_id.
		/// </param>
		public void Setup( string item_id, string sticker_id )
		{
			_itemID = item_id;
			_stickerID = sticker_id;
			
			// Shows the frame named by the item id itself, not a state frame; any later state
			// setter replaces it.
			if(_sprite != null) _sprite.SetSprite(_itemID);
		}
		
		private Bounds _bounds = new Bounds();
		/// <summary>
		/// Copies the sprite bounds, then widens either axis that is below its minimum while
		/// keeping the center. Example: 30 by 60 becomes 40 by 60 with the default minimums.
		/// Without a sprite, the bounds stored last are padded.
		/// </summary>
		public void SetBounds(){
			if(_sprite != null){
				_bounds = _sprite.GetBounds();
			}	
			
			Vector3 size = new Vector3();
			
			if(_bounds.size.x < _minimumWidth){
				size = _bounds.size;
				size.x = _minimumWidth;
				_bounds.size = size;
			}
			
			if(_bounds.size.y < _minimumHeight){
				size = _bounds.size;
				size.y = _minimumHeight;
				_bounds.size = size;
			}
		}
		public void SetBounds (float minimumSize){
			_minimumWidth = minimumSize;
			_minimumHeight = minimumSize;
			
			SetBounds();
		}
		public void SetBounds (float minimumWidth, float minimumHeight){
			_minimumWidth = minimumWidth;
			_minimumHeight = minimumHeight;
			
			SetBounds();
		}
		
		public float GetWidth(){
			return _bounds.size.x;	
		}
		public float GetHeight(){
			return _bounds.size.y;	
		}
		
		/// <summary>
		/// Tests against the bounds as of the last SetBounds call.
		/// </summary>
		public bool CheckCollision(){
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			return _bounds.IntersectRay(ray);
		} 
		
		public void HideItem()
		{
		}
		
		public void ShowItem()
		{
		}
		
		public bool locked {
			get {
				return _isLocked;
			}
			set {
				_isLocked = value;
			}
		}
		
		public string itemID {
			get {
				return _itemID;
			}
		}

		public string stickerID {
			get {
				return _stickerID;
			}
		}
		
		public object data {
			get {
				return _data;
			}
			set {
				_data = value;
			}
		}
		
		public bool isAvailable {
			get {
				return _isAvailible;
			}
			set {
				
				// Layer 2 is what the carousel skips in layout and hit testing; layer 0 is the
				// default layer.
				_isAvailible = value;
				
				if(!_isAvailible)
				{
					gameObject.layer = 2;
					renderer.enabled = false;
				}
				else
				{
					gameObject.layer = 0;
					renderer.enabled = true;
				}
			}
		}
		
		public bool isSelected {
			get {
				return _isSelected;
			}
			set {
				// The selected frame and sound come only when the item is unlocked, and a locked
				// item shows the locked frame whatever its selection. Each set to true plays the
				// voice again, and this setter needs the tk2dSprite found in Awake.
				_isSelected = value;
				
				if(_unlocked)
				{
					if(_isSelected)	
					{
						_sprite.SetSprite(spriteName + selectedSprite);
						if(selectedSoundId != string.Empty)
						{
							Sound.SB_SoundManager.instance.PlayVoice(selectedSoundId);
						}
					}
					else
					{
						_sprite.SetSprite(spriteName + unlockedSprite);
					}
				}
				else
				{
					_sprite.SetSprite(spriteName + lockedSprite);
				}
			}
		}
	
		public bool unlocked {
			get {
				return _unlocked;
			}
			set {
				// Ignores selection: unlocking shows the unlocked frame even when the item is
				// selected.
				_unlocked = value;		
				
				if(!_unlocked)
				{
					_sprite.SetSprite(spriteName + lockedSprite);
				}
				else
				{
					_sprite.SetSprite(spriteName + unlockedSprite);	
				}
			}
		}
		#endregion
		

		protected  virtual void Awake ()
		{
			_sprite = GetComponent<tk2dSprite>();
		}

		public void SetMaximumHeight(float height){
			
			// Never scales up. Example: an untrimmed height of 80 with a limit of 40 gives a scale
			// of 0.5, which also halves the hit radius.
			if(_sprite.GetUntrimmedBounds().size.y > height){
				_scale = height/_sprite.GetUntrimmedBounds().size.y;
				_sprite.scale = new Vector3(_scale, _scale, 1);
			}
		}
		
		/// <summary>
		/// Picks the same frame as isSelected, but plays the sound through PlaySound instead of
		/// PlayVoice.
		/// </summary>
		public void SetSprite()
		{
			if(_unlocked)
			{
				if(_isSelected)	
				{
					_sprite.SetSprite(spriteName + selectedSprite);
					if(selectedSoundId != string.Empty)
					{
						Sound.SB_SoundManager.instance.PlaySound(selectedSoundId);
					}
				}
				else
				{
					_sprite.SetSprite(spriteName + unlockedSprite);
				}
			}
			else
			{
				_sprite.SetSprite(spriteName + lockedSprite);
			}
		} 
		
		/// <summary>
		/// Checks the collision.
		/// </summary>
		/// <returns>
		/// The collision.
		/// </returns>
		/// <param name='xpos'>
		/// Xpos.
		/// </param>
		/// <param name='ypos'>
		/// Ypos.
		/// </param>
		public bool CheckCollision( float xpos, float ypos )
		{
			// Locked or unavailable items never hit.
			if( !_unlocked || !_isAvailible )
			{
				return false;
			}
			
			Vector3 position = transform.position;
			float xValue = xpos - position.x;
			float yValue = ypos - position.y;
			
			float dist = Mathf.Sqrt( xValue*xValue + yValue*yValue );
			
			if (dist < hitboxRadius * _scale) 
			{
				return true;
			}
			
			return false;
		}

		protected  virtual void OnDestroy ()
		{
			OnItemDragged = null;
			OnItemSelected = null;
		}
		
	}
}
