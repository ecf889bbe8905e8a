/*
 * Counts down a random idle interval every frame and, when it runs out, draws a new one between
 * minIdleTime and maxIdleTime; whenever the sprite animator finishes a clip, it goes back to
 * playing "idle".
 */
using UnityEngine;
using System;

namespace ValnoNor.Scenes.Intro
{
	public class Woodpecker : MonoBehaviour {

		public float minIdleTime = 7;
		public float maxIdleTime = 14;

		private tk2dSpriteAnimator _animator;
		private float _idleTime;


		void Start() {
			_animator = GetComponent<tk2dSpriteAnimator>();
			_animator.AnimationCompleted += HandleAnimationCompleted;
		}
		
		void Update() {
			_idleTime -= Time.deltaTime;
			if(_idleTime <= 0) {
				IdleTimeout();
			}
		}

		void IdleTimeout() {
			if(_animator == null) {
				return;
			}
			_idleTime = UnityEngine.Random.Range(minIdleTime, maxIdleTime);
			int anim = UnityEngine.Random.Range(0, 2);
		}

		void HandleAnimationCompleted (tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
		{
			_animator.Play("idle");
		}
		
	}
}
