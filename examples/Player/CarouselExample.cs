using System.Collections.Generic;
using UnityEngine;
using ValnoNor.UI;
using ValnoNor.UI.Carousel;
using static Player.Build;

namespace Player
{
    /// <summary>
    /// The example of the carousel library, which no scene of the game uses: fills each carousel of the
    /// Carousels scene with a few blank items once the carousels have started.
    /// </summary>
    public class CarouselExample : MonoBehaviour
    {
        public const int ITEMS = 15;

        void Start()
        {
            List<GameObject> dataItems = new List<GameObject>();
            for (int i = 0; i < ITEMS; i++)
            {
                GameObject item = Sprite("data" + i, null, "sticker_" + i);
                item.AddComponent<SB_CarouselDataItem>().objectRef = "sticker_" + i;
                dataItems.Add(item);
            }
            transform.parent.Find("BaseCarousel").GetComponent<SB_BaseCarousel>().SetupItems(dataItems);

            List<GameObject> items = new List<GameObject>();
            for (int i = 0; i < ITEMS - 3; i++)
            {
                GameObject item = Sprite("item" + i, null, "button_" + i);
                SB_CarouselItem carouselItem = item.AddComponent<SB_CarouselItem>();
                carouselItem.spriteName = "button_" + i;
                carouselItem.isAvailable = true;
                carouselItem.unlocked = true;
                items.Add(item);
            }
            transform.parent.Find("Carousel").GetComponent<SB_Carousel>().Setup(items);

            List<ICarouselItem2> items2 = new List<ICarouselItem2>();
            for (int i = 0; i < ITEMS; i++) items2.Add(Item2("carousel/material/" + (i + 1)));
            transform.parent.Find("Carousel2").GetComponent<SB_Carousel2>().Setup(items2);
        }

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
