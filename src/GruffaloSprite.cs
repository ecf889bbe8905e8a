/*
 * Extends AnimatedSprite so that pausing also freezes the attached Animator, and resuming restores
 * its normal speed.
 */
using UnityEngine;
using ValnoNor.Games.Common.Sprites;

public class GruffaloSprite : AnimatedSprite {

	private Animator _animator;
	
	public GruffaloSprite ()
	{
	}

	protected override void Start(){
		base.Start();
		// Assigned only here, so Pause relies on Start having run first.
		_animator = transform.GetComponent<Animator>();
	}

	public override void Pause (bool val)
	{
		base.Pause (val);

		if (val){
			_animator.speed = 0;
		}else{
			_animator.speed = 1;
		}
	}
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		_animator = null;
	}
}
