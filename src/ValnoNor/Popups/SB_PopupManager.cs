/*
 * Keeps at most one popup open for a scene. ShowPopup removes the current popup, builds the new
 * one from its prefab and subscribes to its events. HandlePopupEvent forwards only the current
 * popup's events to the scene, removing the popup first when it closes.
 */
using System.Collections.Generic;
using UnityEngine;
using ValnoNor.Base;

namespace ValnoNor.Popups
{
	/// <summary>
	/// Shows a scene's popups one at a time, a new one replacing the current at once, and hands their events
	/// (options chosen, the gate's success and failure, the close) to the scene.
	/// </summary>
	public class SB_PopupManager
	{
		private static readonly Dictionary<int, string> DEFAULT_PREFABS = new Dictionary<int, string>
		{
			{ SB_Globals.POPUP_GAME_PAUSED, "Prefabs/GamePaused_Popup_Prefab" },
			{ SB_Globals.POPUP_GATING, "Prefabs/Gating_Popup_Prefab" }
		};

		private readonly SB_BaseScene _scene;

		public GameObject CurrentPopupObject { get; private set; }
		public SB_BasePopup CurrentPopupScript { get; private set; }

		public SB_PopupManager(SB_BaseScene scene)
		{
			_scene = scene;
		}

		public int CurrentPopupType
		{
			get { return CurrentPopupScript != null ? CurrentPopupScript.vo.popupType : -1; }
		}

		public bool PopupIsShowing
		{
			get { return CurrentPopupObject != null; }
		}

		public void ShowPopup(int popupType, SB_PopupVO vo = null)
		{
			if (vo == null)
			{
				// A type missing from DEFAULT_PREFABS throws KeyNotFoundException here, before the
				// current popup is removed.
				vo = new SB_PopupVO(popupType, DEFAULT_PREFABS[popupType], string.Empty, string.Empty, null);
			}
			RemoveCurrentPopup();

			GameObject popupObject = (GameObject)Object.Instantiate(Resources.Load(vo.prefabName, typeof(GameObject)));
			SB_BasePopup popup = popupObject.GetComponent<SB_BasePopup>();
			popup.vo = vo;
			popup.OnPopupEvent += HandlePopupEvent;
			SB_GatingPopup gate = popup as SB_GatingPopup;
			if (gate != null)
			{
				gate.OnGatingSuccess += HandlePopupEvent;
				gate.OnGatingFailed += HandlePopupEvent;
			}

			CurrentPopupObject = popupObject;
			CurrentPopupScript = popup;
		}

		private void HandlePopupEvent(SB_BasePopup popup, string eventType)
		{
			// Events from a popup that has already been replaced are dropped, so it cannot reach
			// the scene.
			if (popup != CurrentPopupScript)
			{
				return;
			}
			if (eventType == SB_BasePopup.EVENT_CLOSED)
			{
				// The popup is removed before the scene hears of the close, so during PopupEvent
				// PopupIsShowing is false and the scene may open another popup.
				RemoveCurrentPopup();
			}
			_scene.PopupEvent(popup, eventType);
		}

		private void RemoveCurrentPopup()
		{
			if (CurrentPopupObject == null)
			{
				return;
			}
			CurrentPopupScript.OnPopupEvent -= HandlePopupEvent;
			// Destroy takes effect at the end of the frame, so deactivating first hides the popup
			// at once.
			CurrentPopupObject.SetActive(false);
			Object.Destroy(CurrentPopupObject);
			CurrentPopupObject = null;
			CurrentPopupScript = null;
		}
	}
}
