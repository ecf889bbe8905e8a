using UnityEngine;
using ValnoNor.Controls;
using ValnoNor.Data;
using ValnoNor.History;
using ValnoNor.Popups;

namespace ValnoNor.Base
{
	/// <summary>
	/// A scene: plays its Intro, then plays until it loads the next scene, shows popups one at a time and pauses
	/// while one shows, and carries the footer controls.
	/// </summary>
	public class SB_BaseScene : SB_BaseView
	{
		public const string STATE_PLAYING = "statePlaying";
		public const string STATE_PAUSED = "statePaused";
		public const string UI_CONTROLS_PREFAB = "Prefabs/UIControls_Prefab";

		/// <summary>
		/// The config handed to the scene being loaded; null when there is none.
		/// </summary>
		public static KeyValueObject SCENE_CONFIG_OBJECT = null;

		private static bool _analyticsStarted = false;

		protected SB_UIControls _uiControls;
		protected SB_PopupManager _popupManager;
		protected string _nextSceneToLoad = string.Empty;

		private string _stateBeforePopup;

		protected override void Start()
		{
			if (!_analyticsStarted)
			{
				_analyticsStarted = true;
				SB_Flurry.StartSession();
			}

			GameObject controls = (GameObject)Instantiate(Resources.Load(UI_CONTROLS_PREFAB, typeof(GameObject)));
			controls.transform.parent = transform;
			_uiControls = controls.GetComponent<SB_UIControls>();
			_popupManager = new SB_PopupManager(this);

			base.Start();
			ButtonsEnabled(false);
			Init();
			_animationController.PlayAnimation("Intro");
		}

		protected override void Update()
		{
			if (_state == STATE_PLAYING)
			{
				UpdateReady();
			}
		}

		protected virtual void UpdateReady()
		{
		}

		/// <summary>
		/// Buttons on and playing; an Intro that ends under a popup takes effect when the popup closes.
		/// </summary>
		public override void IntroComplete()
		{
			if (_state == STATE_PAUSED && _stateBeforePopup == STATE_INTRO)
			{
				_stateBeforePopup = STATE_PLAYING;
			}
			else if (_state == STATE_INTRO)
			{
				ButtonsEnabled(true);
				SetState(STATE_PLAYING);
			}
		}

		internal override void AnimationComplete(string state)
		{
			if (state == "Intro" && _state == STATE_PAUSED)
			{
				IntroComplete();
			}
			else
			{
				base.AnimationComplete(state);
			}
		}

		public override void OutroComplete()
		{
			base.OutroComplete();
			if (_nextSceneToLoad.Length > 0)
			{
				StartLoadingNextScene();
			}
		}

		public virtual void ShowPopup(int popupType, SB_PopupVO popupVO = null)
		{
			if (!_popupManager.PopupIsShowing)
			{
				_stateBeforePopup = _state;
				SetState(STATE_PAUSED);
			}
			ButtonsEnabled(false);
			_popupManager.ShowPopup(popupType, popupVO);
		}

		/// <summary>
		/// Once no popup shows, the state kept when the first one opened is put back and the buttons come on.
		/// </summary>
		protected virtual void PopupClosed()
		{
			if (_popupManager.PopupIsShowing)
			{
				return;
			}
			if (_state == STATE_PAUSED)
			{
				SetState(_stateBeforePopup);
			}
			if (_state != STATE_OUTRO)
			{
				ButtonsEnabled(true);
			}
		}

		internal void PopupEvent(SB_BasePopup popup, string eventType)
		{
			if (eventType == SB_BasePopup.EVENT_CLOSED)
			{
				PopupClosed();
			}
			HandleOnPopupEvent(popup, eventType);
		}

		protected virtual void HandleOnPopupEvent(SB_BasePopup popup, string eventType)
		{
			if (eventType == SB_BasePopup.EVENT_GATING_SUCCESS)
			{
				popup.PlayOutro();
			}
		}

		/// <summary>
		/// Hands config to the next scene; plays this scene's Outro first unless immediate.
		/// </summary>
		public void LoadScene(string sceneName, KeyValueObject config = null, bool immediate = false)
		{
			if (immediate)
			{
				SCENE_CONFIG_OBJECT = config;
				_nextSceneToLoad = sceneName;
				StartLoadingNextScene();
			}
			else
			{
				PlayOutroAndLoad(sceneName, "Outro", config);
			}
		}

		protected void PlayOutroAndLoad(string sceneName, string anim = "Outro", KeyValueObject config = null)
		{
			SCENE_CONFIG_OBJECT = config;
			_nextSceneToLoad = sceneName;
			PlayOutro(anim);
		}

		protected virtual void StartLoadingNextScene()
		{
			SB_SceneHistory.instance.AddItem(Application.loadedLevelName);
			Application.LoadLevel(_nextSceneToLoad);
		}

		protected void LogSceneEvent(string eventName)
		{
			SB_Flurry.logEvent(eventName);
		}

		private void OnApplicationQuit()
		{
			SB_Flurry.endSession();
		}
	}
}
