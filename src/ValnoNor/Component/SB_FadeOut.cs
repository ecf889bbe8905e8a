/*
 * Fades the alpha of the sprite on the same object. FadeFrom sets the start alpha at once, and
 * each Update steps the alpha by frame time until the time is up, when it lands exactly on the
 * target.
 */
using UnityEngine;

namespace ValnoNor.Component
{
	/// <summary>
	/// Fades its sprite's alpha from one value to another over a time.
	/// </summary>
	public class SB_FadeOut : MonoBehaviour
	{
		private tk2dBaseSprite _sprite;
		private float _from;
		private float _to;
		private float _seconds;
		private float _elapsed;
		private bool _fading;

		public void FadeFrom(float from, float to, float seconds)
		{
			_sprite = GetComponent<tk2dBaseSprite>();
			_from = from;
			_to = to;
			_seconds = seconds;
			_elapsed = 0;
			_fading = true;
			SetAlpha(from);
		}

		private void Update()
		{
			if (!_fading)
			{
				return;
			}
			_elapsed += Time.deltaTime;
			if (_elapsed >= _seconds)
			{
				_fading = false;
				SetAlpha(_to);
			}
			else
			{
				// From 1 to 0 over 2 seconds, at 0.5 seconds elapsed this gives an alpha of 0.75.
				SetAlpha(Mathf.Lerp(_from, _to, _elapsed / _seconds));
			}
		}

		private void SetAlpha(float alpha)
		{
			Color color = _sprite.color;
			color.a = alpha;
			_sprite.color = color;
		}
	}
}
