/*
 * Declares what a carousel element exposes: its index, size, locked and active flags, sprite name,
 * attached data and GameObject, plus setup and mouse handlers.
 */
using UnityEngine;


namespace ValnoNor.UI.Carousel
{
	public interface ICarouselItem2
	{
		int index { get; set;  }
		float width { get;  }
		float height { get;  }
		bool locked { get; set;  }
		bool IsActive { get; set; }
		string spriteName { get; }
		object data { get; set;  }
		GameObject gameObject { get;  }

		void Init(string spriteName, int sortingOrder=0, float spacing=0f);
		void OnMouseDown();
		void OnMouseUp();
		void OnMouseDrag();
		void OnMouseExit();
	}
}
