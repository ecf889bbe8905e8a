/*
 * Builds three lists of item objects and hands each list to a sibling carousel, then subscribes a
 * logging lambda to each item event of the carousels and the draggable item. Every control is
 * looked up by name with transform.parent.Find, so this component must sit on a direct child of
 * the root that holds BaseCarousel, Carousel, Carousel2 and Draggable, which is how
 * Scenes.Carousels places its Example object. All item objects are created with no parent and are
 * passed to the carousels as they are.
 */
using System.Collections.Generic;
using UnityEngine;
using ValnoNor.UI;
using ValnoNor.UI.Carousel;
using static Player.Build;

namespace Player
{
    /// <summary>
    /// The example of the carousel library, which no scene of the game uses: fills each carousel of the
    /// Carousels scene with a few blank items once the carousels have started, and prints a line for each item
    /// event of the carousels and the draggable item: the control, the event and the item's name.
    /// </summary>
    public class CarouselExample : MonoBehaviour
    {
        /// <summary>
        /// Sets the number of data items and Carousel2 items; the SB_Carousel gets ITEMS - 3, which
        /// is 12 items.
        /// </summary>
        public const int ITEMS = 15;

        void Start()
        {
            List<GameObject> dataItems = new List<GameObject>();
            for (int i = 0; i < ITEMS; i++)
            {
                // The object name, sprite and objectRef share the index, so i = 4 gives "data4"
                // with sprite "sticker_4" and objectRef "sticker_4".
                GameObject item = Sprite("data" + i, null, "sticker_" + i);
                item.AddComponent<SB_CarouselDataItem>().objectRef = "sticker_" + i;
                dataItems.Add(item);
            }
            // Find only searches the direct children of the parent. If the child is missing, Find
            // returns null and the GetComponent call throws, which stops the rest of Start.
            SB_BaseCarousel baseCarousel = transform.parent.Find("BaseCarousel").GetComponent<SB_BaseCarousel>();
            baseCarousel.SetupItems(dataItems);
            // The handlers are added after SetupItems, so this lambda does not log any item event
            // raised during setup.
            baseCarousel.OnSelectItem += item => Print("BaseCarousel", "OnSelectItem", item.name);
            baseCarousel.OnDragItem += item => Print("BaseCarousel", "OnDragItem", item.name);

            List<GameObject> items = new List<GameObject>();
            // The loop runs for i from 0 to 11, building "item0" to "item11".
            for (int i = 0; i < ITEMS - 3; i++)
            {
                GameObject item = Sprite("item" + i, null, "button_" + i);
                SB_CarouselItem carouselItem = item.AddComponent<SB_CarouselItem>();
                carouselItem.spriteName = "button_" + i;
                carouselItem.isAvailable = true;
                carouselItem.unlocked = true;
                items.Add(item);
            }
            SB_Carousel carousel = transform.parent.Find("Carousel").GetComponent<SB_Carousel>();
            carousel.Setup(items);
            carousel.OnSelectItem += item => Print("Carousel", "OnSelectItem", item.name);
            carousel.OnDragItem += item => Print("Carousel", "OnDragItem", item.name);
            carousel.OnSelectDuplicateItem += item => Print("Carousel", "OnSelectDuplicateItem", item.name);

            List<ICarouselItem2> items2 = new List<ICarouselItem2>();
            // Sprite paths are numbered from 1, so i = 0 gives "carousel/material/1" and i = 14
            // gives "carousel/material/15".
            for (int i = 0; i < ITEMS; i++) items2.Add(Item2("carousel/material/" + (i + 1)));
            SB_Carousel2 carousel2 = transform.parent.Find("Carousel2").GetComponent<SB_Carousel2>();
            carousel2.Setup(items2);
            // Carousel2 handlers receive the control, the item and the event type, but only the
            // name of the item's GameObject is logged.
            carousel2.OnItemClicked += (control, item, eventType) => Print("Carousel2", "OnItemClicked", item.gameObject.name);
            carousel2.OnItemDragging += (control, item, eventType) => Print("Carousel2", "OnItemDragging", item.gameObject.name);
            carousel2.OnItemReleased += (control, item, eventType) => Print("Carousel2", "OnItemReleased", item.gameObject.name);

            SB_DraggableContentItem draggable = transform.parent.Find("Draggable").GetComponent<SB_DraggableContentItem>();
            draggable.OnPress += item => Print("Draggable", "OnPress", item.name);
            draggable.OnRelease += item => Print("Draggable", "OnRelease", item.name);
        }

        static void Print(string control, string eventName, string itemName)
        {
            // Output looks like "[example] Carousel OnSelectItem item3".
            print("[example] " + control + " " + eventName + " " + itemName);
        }

        /// <summary>
        /// The tk2dSprite is added before SB_CarouselItem2, so it is already on the object when
        /// Init runs. The object is named after its sprite path.
        /// </summary>
        public static ICarouselItem2 Item2(string sprite)
        {
            GameObject item = new GameObject(sprite);
            item.AddComponent<tk2dSprite>();
            SB_CarouselItem2 carouselItem = item.AddComponent<SB_CarouselItem2>();
            carouselItem.Init(sprite, 12, 10f);
            return carouselItem;
        }
    }
}
