/*
 * Declares a carousel item that raises selection and drag events, holds item and sticker IDs given
 * through Setup, and offers size, bounds, collision and show or hide calls.
 */
using UnityEngine;


namespace ValnoNor.UI
{
	public interface ICarouselItem
	{
		event System.EventHandler OnItemSelected;
		event System.EventHandler OnItemDragged;

		bool locked { get; set; }
		string itemID { get; }
		string stickerID { get; }
		object data { get; set; }

		void Setup(string item_id, string sticker_id);

		float GetWidth();
		float GetHeight();
		void SetBounds();
		void SetBounds(float minSize);
		void SetBounds(float minWidth, float minHeight);

		bool CheckCollision();

		void HideItem();
		void ShowItem();
	}
}
