using UnityEngine;
using System.Collections.Generic;
using ValnoNor.Base;
using ValnoNor.Sound;
using ValnoNor.Data;
using ValnoNor.Component;
using ValnoNor.Scenes.Title;
using ValnoNor.Games.Common;
using ValnoNor.Utils;

namespace ValnoNor.Scenes{
	/// <summary>
	/// Splash scene that plays title slides and then loads the Title scene once the player has
	/// tapped past the last slide.
	/// </summary>
	public class SB_SplashScene : SB_BaseScene{
		
		private const int BIRD_SONG_CHANNEL = 7;
		
		private int _currentSlide;
		protected override void Start(){
			SB_SoundManager.instance.PlayMusic("Audio/Music/GruffaloLoop", 0.3f);
			SB_SoundManager.instance.PlaySound("Audio/SFX/EarlyEveningBirds", 0.5f, BIRD_SONG_CHANNEL, true);
	
			_animationStates = new List<string>(new string[]{"Intro", "Outro", "Slide1", "Slide2", "Slide3"});
			
			// The animation states must be filled in before base.Start runs, and the Intro can
			// only be played after it.
			base.Start();
			
			_animationController.PlayAnimation("Intro", -1);

		}
		
		protected override void Update () {
			base.Update();
			
			// Every release of the primary button or tap moves on one slide, including taps made
			// while the intro is still playing.
			if(Input.GetMouseButtonUp(0)){ShowNextSlide();}
		}
	
		//gruffalo and mouse move on screen, here so timeline can refer to it rather than the game object
		public void BringCharOn(){
			// Only x changes; y and z stay as they are, so the character keeps its height and
			// depth.
			transform.Find("Gruffalo").gameObject.transform.position = new Vector3( -239	,transform.Find("Gruffalo").gameObject.transform.position.y,transform.Find("Gruffalo").gameObject.transform.position.z);
			transform.Find("Mouse").gameObject.transform.position = new Vector3( -68.7f	,transform.Find("Mouse").gameObject.transform.position.y,transform.Find("Mouse").gameObject.transform.position.z);
		}
		
		//start playing gruffalo and mouse animations, called in timeline
		public void PlayGruffaloAnims(){
			var gruffalo = transform.Find("Gruffalo").GetComponent<Animator>();
			var mouse = transform.Find("Mouse").GetComponent<Animator>();
			gruffalo.Play("GruffaloIntro");
			mouse.Play("MouseIntro");
		}
		
		//plays voice, called in timeline so it can be timed with text on screen
		public void PlayVO(string name){
			// Names not listed here do nothing. The narration lines are queued one after another,
			// while the title line plays straight away through PlayVoice.
			switch (name){
				case "text1":
					SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Gruffalo/VO_MainLineCouplet_3",1f);
					break;
				case "text2":
					SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Gruffalo/VO_MainLineCouplet_10",1f);
					break;
				case "text3":
					SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Gruffalo/VO_MainLineCouplet_BEST_3",1f);
					break;
				case "text4":
					SB_SoundManager.instance.PlayVoiceQueued("Localised/VO/Gruffalo/VO_MainLineCouplet_BEST_4",1f);
					break;
				case "title":
					SB_SoundManager.instance.PlayVoice("Localised/VO/Gruffalo/VO_TheVanishingWood_2",1f);
					break;
			}
		}
		
		//called in timeline to fade the things on screen in and out
		public void FadeOutObject(string objectName)
		{
			// Cases ending in "In" fade from 0 to 1 and the matching names without it fade from 1
			// to 0, each taking 0.5. Titles only fade in, taking 1. Unknown names do nothing.
			switch(objectName)
			{
				case "MagicLightIn":
					transform.Find("BBC_Karrot").GetComponent<SB_FadeOut>().FadeFrom(0f,1f,0.5f);
					break;
				case "GruffaloLogoIn":
					transform.Find("BBC_Logo").GetComponent<SB_FadeOut>().FadeFrom(0f,1f,0.5f);
					break;
				case "yorkshireIn":
					transform.Find("BBC_Valnonor").GetComponent<SB_FadeOut>().FadeFrom(0f,1f,0.5f);
					break;
				case "MagicLight":
					transform.Find("BBC_Karrot").GetComponent<SB_FadeOut>().FadeFrom(1f,0f,0.5f);
					break;
				case "GruffaloLogo":
					transform.Find("BBC_Logo").GetComponent<SB_FadeOut>().FadeFrom(1f,0f,0.5f);
					break;
				case "yorkshire":
					transform.Find("BBC_Valnonor").GetComponent<SB_FadeOut>().FadeFrom(1f,0f,0.5f);
					break;
				case "title1":
					transform.Find("title1").GetComponent<SB_FadeOut>().FadeFrom(0f,1f,1f);
					break;
				case "title2":
					transform.Find("title2").GetComponent<SB_FadeOut>().FadeFrom(0f,1f,1f);
					break;
			}
		}
		
		//called when you tap screen
		public void ShowNextSlide ()
		{
			//show the next pair of text and pictures
			_currentSlide++;
			
			//if no more, skip out of the entire scene
			if (_currentSlide>3)
			{
				// Taps that arrive after the outro has started are ignored, so the outro and the
				// load of the next scene are never started twice.
				if (_state == STATE_OUTRO)
					return;
					
				// Slide values above 3 end the scene: the last logo fades out and the outro runs
				// before the Title scene loads.
				FadeOutObject("yorkshire");
				
				_nextSceneToLoad = "Title";
				PlayOutroAndLoad(_nextSceneToLoad, "Outro", null);
			}
			else 
			{
				//play next slide - uses slide1,slide2 and slide3 animations
				_animationController.PlayAnimation("Slide"+_currentSlide, -1);		
				
			}
			
		}
		//play sound effect, called in timeline to tally with the text and images
		public void PlaySFX(string fxname)
		{
			// fxname is joined to the folder path, so it must not begin with a slash.
			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/" + fxname, 1f, -1, false);
		}
		//play sound effects to help the images appear
		//called in timeline to tally with the text and images
		public void PlayPop()
		{
			// The grow sound plays very quietly under the rustle.
			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/SndGrow", 0.03f, -1, false);
			SB_SoundManager.instance.PlaySound("Audio/SFX/Games/SndRustle", 0.6f, -1, false);
		}
	}
}
