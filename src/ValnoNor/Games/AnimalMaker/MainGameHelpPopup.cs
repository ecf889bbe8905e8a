/*
 * Runs a one-slide help tutorial on top of the Help base class. Start registers the animation
 * states, the slide list and the voice clip, and finds the panel sprites. Each section switch then
 * plays that slide's voice clip and animation. Animation events arrive through
 * ExtendedAnimationEvent, which replays the slide until the voice-over is done and then marks it
 * complete. UpdateTutorial moves to the next section once both are finished.
 */
using UnityEngine;
using ValnoNor.Games.Common;
using ValnoNor.Controls;
using ValnoNor.Sound;
using System.Collections.Generic;

namespace ValnoNor.Games.AnimalMaker
{
public class MainGameHelpPopup : Help {
	private GameObject _finger;
	private tk2dSprite _background;
	private tk2dSpriteAnimator _fingerAnim;
	private tk2dSprite _tree;
	
	private float _voGap = 10f;
	private float _voCount = 10f;
	
	private bool _tutorialComplete;
	private bool _voComplete;

	private List<string> _voList;

	private string _soundPath;
	public MainGameHelpPopup ()
	{
	}
	protected override void Start() {
		base.Start ();
		_animationController.animationStates = new List<string> (new string[]{"Intro", "Outro", "Slide1"});
		_tutorialScreens = new List<string> (new string[]{"Slide1"});		
		_soundPath = "Localised/VO/Gruffalo/";

		_voList = new List<string> (new string[]{ "VO_DragTheTree_3" });

		_background = transform.Find ("panel/panel_bg").GetComponent<tk2dSprite>();
		_fingerAnim = transform.Find("panel/finger").GetComponent<tk2dSpriteAnimator>();
		_tree = transform.Find("panel/tree").GetComponent<tk2dSprite>();
	}
	
	protected override void UpdateTutorial(){

		//add time until VO is permitted to play again
		_voCount -= Time.deltaTime;
		base.UpdateTutorial();
		// The countdown keeps falling while voice plays. At the first call with no voice after it
		// reaches zero, the voice counts as done and the countdown restarts at _voGap.
		if( !SB_SoundManager.instance.VoicePlaying() && _voCount <= 0){
			_voComplete = true;
			_voCount = _voGap;
		}
		
		// if VO and animation complete and you are in a tutorial state then play next section
		if( _voComplete && _tutorialComplete ){
			PlayNextTutorial();
		}
	}
	public override void SwitchTutorialSection(){
		base.SwitchTutorialSection();
		switch( _tutorialScreens[_currentTutorial] ){
		case "Tutorial1":
			
			break;
		}
		// Reset so the new slide must again finish both its voice and its animation.
		_tutorialComplete = false;
		_voComplete = false;
		PlayTutorialVO();
		_animationController.PlayAnimation(_tutorialScreens[_currentTutorial]);
	}
	//flash adobe layer does animation event calls here
	public void ExtendedAnimationEvent(string eventType){
		switch(eventType){
		case "IntroComplete":
			
			PlayNextTutorial();
		break;
		case "AnimationStarted":
			
		break;
		case "AnimationComplete":
			
			//once vo and animation has played complete
			if(!_voComplete){
				
				_animationController.PlayAnimation(_tutorialScreens[_currentTutorial]);	
			}else{
				
				_tutorialComplete = true;
			}
		break;
		case "SwitchOak":
			// Swaps the tree sprite in step with the animation, and ResetOak restores the shadow.
			_tree.SetSprite("oaktree");
			break;
		case "ResetOak":
			print ("reset oak");
			_tree.SetSprite("oakshadow");
			break;
		case "OutroComplete":
			OutroComplete();
		break;
		}
	}
	
	protected void PlayTutorialVO()
	{
		// Indexed by _currentTutorial, so _voList needs one clip for each entry in
		// _tutorialScreens.
		SB_SoundManager.instance.PlayVoice(_soundPath + _voList[_currentTutorial]);
	}

	protected override void OnDestroy(){
		base.OnDestroy();
		_fingerAnim.AnimationCompleted = null;
		
		_finger = null;
	}
}
}
