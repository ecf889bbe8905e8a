using System.Collections.Generic;
using UnityEngine;
using ValnoNor.Base;

namespace ValnoNor.Animation
{
	/// <summary>
	/// Plays states on its view's Animator and tells the view when a listed state has played to its end. It is
	/// a behaviour of its own, so it keeps running when a view hides Update.
	/// </summary>
	public class SB_AnimationController : MonoBehaviour
	{
		public List<string> animationStates = new List<string>();

		internal SB_BaseView view;
		private Animator _animator;
		private string _playing;

		public void PlayAnimation(string state, int layer = -1)
		{
			if (_animator == null)
			{
				_animator = GetComponent<Animator>();
			}
			if (_animator == null)
			{
				_animator = gameObject.AddComponent<Animator>();
			}
			_playing = state;
			_animator.Play(state, layer);
		}

		private void Update()
		{
			if (_playing == null)
			{
				return;
			}
			AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);
			if (!info.IsName(_playing) || info.normalizedTime < 1f)
			{
				return;
			}
			string finished = _playing;
			_playing = null;
			if (animationStates.Contains(finished) && view != null)
			{
				view.AnimationComplete(finished);
			}
		}
	}
}
