/*
 * Drives the carousel classes of the Carousels scene with simulated presses, drags and waits, and
 * checks world positions. Most numbers follow from the 64-unit blank sprites. Items sit 74 apart,
 * and a strip of n items is n × 74 − 10 wide: 64 for each sprite and 10 between neighbours.
 * SB_BaseCarousel is checked for layout, bouncing flings, holding, removing, scrolling and handing
 * its items on. SB_Carousel is checked for centring, spring-back, taps and frames. SB_Carousel2 is
 * checked for clamping and item events, and the draggable item for following the pointer.
 */
using System.Collections.Generic;
using Player;
using UnityEngine;
using ValnoNor.UI;
using ValnoNor.UI.Carousel;
using Xunit;

namespace Game.Tests
{
    public class CarouselTests : GameTest
    {
        /// <summary>
        /// Loads the Carousels scene and returns the base strip together with its Content
        /// transform, whose x is what most assertions read.
        /// </summary>
        SB_BaseCarousel Strip(out Transform content)
        {
            Load("Carousels");
            content = Find("BaseCarousel/Content").transform;
            return Find<SB_BaseCarousel>("BaseCarousel");
        }

        [Fact]
        public void TheBaseCarouselLaysOutItsItemsAndScrollsWithAFlingThatBounces()
        {
            SB_BaseCarousel strip = Strip(out Transform content);
            Assert.Equal(CarouselExample.ITEMS, strip.GetItemCount());
            Assert.Equal(74f, strip.GetItemAtIndex(1).transform.position.x - strip.GetItemAtIndex(0).transform.position.x, 3);
            // Content starts centred on x = 55. With ITEMS items of width ITEMS × 74 − 10, its x
            // sits half that width to the left of 55.
            Assert.Equal(55f - (CarouselExample.ITEMS * 74 - 10) / 2f, content.position.x, 2);

            float start = content.position.x;
            // Drags 60 left over 6 steps. The release point may overshoot by up to 15 from
            // momentum, and the fling keeps moving before it comes to rest.
            Drag(300, 250, -60, 0, 6);
            float released = content.position.x;
            Assert.InRange(released, start - 75, start - 60);
            Wait(0.1f);
            Assert.True(content.position.x < released);
            Wait(1);
            float rest = content.position.x;
            Wait(0.5f);
            Assert.Equal(rest, content.position.x);

            // A 400-unit drag to the right pulls past the left limit. After the bounce, the
            // content settles near −392, the value POSITION_LEFT gives below.
            Drag(0, 250, 400, 0, 10);
            Wait(1);
            Assert.InRange(content.position.x, -420f, -392.5f);
        }

        [Fact]
        public void HoldingSelectsAnItemAndRemovingOneSlidesTheRest()
        {
            SB_BaseCarousel strip = Strip(out Transform content);
            SB_CarouselDataItem third = strip.GetItemAtIndex(3);
            GameObject dragged = null;
            strip.OnDragItem += item => dragged = item;
            Vector3 at = third.transform.position;
            // A press held for 0.05 s and then released counts as a hold. It fires OnDragItem,
            // scales the item to 1.2 and makes it the tapped item.
            EngineLoop.Press(at.x, at.y);
            EngineLoop.Run(0.05f);
            EngineLoop.Release();
            EngineLoop.Step();
            Assert.Same(third.gameObject, dragged);
            Assert.Equal(1.2f, third.transform.localScale.x, 3);
            Assert.Same(third, strip.GetTapped());

            // Any drag afterwards clears the tapped item.
            Drag(at.x, at.y, 40, 0, 4);
            Assert.Null(strip.GetTapped());
            Wait(1);

            float fourth = strip.GetItemAtIndex(4).transform.position.x;
            // After removal, the removed item is hidden and the item read at index 4 slides 74
            // left within 0.5 s. AddObjectAt(3) shows the item again and restores the position
            // without waiting.
            strip.RemoveItemAt(3);
            Wait(0.5f);
            Assert.False(third.gameObject.activeSelf);
            Assert.Equal(fourth - 74, strip.GetItemAtIndex(4).transform.position.x, 1);
            strip.AddObjectAt(3);
            Assert.True(third.gameObject.activeSelf);
            Assert.Equal(fourth, strip.GetItemAtIndex(4).transform.position.x, 1);

            // Two removals one frame apart both apply: 2 × 74 = 148.
            strip.RemoveItemAt(3);
            EngineLoop.Step();
            strip.RemoveItemAt(2);
            Wait(1);
            Assert.Equal(fourth - 148, strip.GetItemAtIndex(4).transform.position.x, 1);
        }

        [Fact]
        public void TheBaseCarouselScrollsPlacesClearsAndHandsOnItsItems()
        {
            SB_BaseCarousel strip = Strip(out Transform content);
            float width = CarouselExample.ITEMS * 74 - 10;
            strip.PlaceAtPoint(SB_BaseCarousel.POSITION_RIGHT);
            // POSITION_RIGHT places the content's right end at 502, so its x is 502 minus the
            // width.
            Assert.Equal(502f - width, content.position.x, 2);
            strip.ScrollToPoint(SB_BaseCarousel.POSITION_LEFT, 0.5f);
            Wait(0.25f);
            // Halfway through the 0.5 s scroll the content lies strictly between its start and its
            // target of −392.
            Assert.InRange(content.position.x, 502f - width + 1, -393f);
            Wait(0.3f);
            Assert.Equal(-392f, content.position.x, 2);
            // ScrollOn first jumps the content to 502, so the strip starts off to the right and
            // then scrolls in to its right-aligned place.
            strip.ScrollOn(SB_BaseCarousel.POSITION_RIGHT, 0.5f);
            Assert.Equal(502f, content.position.x, 2);
            Wait(0.6f);
            Assert.Equal(502f - width, content.position.x, 2);

            GameObject shelf = new GameObject("shelf");
            SB_CarouselDataItem first = strip.GetItemAtIndex(0);
            // Every item is reparented to the shelf and parked at y −1000, leaving the strip
            // empty.
            strip.MoveOutOfCarousel(shelf);
            Assert.Equal(0, strip.GetItemCount());
            Assert.Equal(CarouselExample.ITEMS, shelf.transform.childCount);
            Assert.Equal(-1000f, first.transform.position.y);

            GameObject extra = Build.Sprite("extra", null, "extra");
            extra.AddComponent<SB_CarouselDataItem>();
            strip.SetupItems(new List<GameObject> { extra });
            // A single 64-wide item centres at 55 − 64 / 2 = 23.
            Assert.Equal(55f - 32f, content.position.x, 2);
            strip.ClearCarousel();
            // Destroy takes effect at the end of a frame, so one Step must pass before the cleared
            // item reads as null.
            EngineLoop.Step();
            Assert.Equal(0, strip.GetItemCount());
            Assert.True(extra == null);
            Assert.Equal(0f, content.position.x);
        }

        [Fact]
        public void TheCarouselCentresItsItemsSpringsBackAndReportsTapsAndDrags()
        {
            Load("Carousels");
            SB_Carousel carousel = Find<SB_Carousel>("Carousel");
            Transform content = Find("Carousel/Content").transform;
            List<GameObject> items = carousel.Items;
            // SB_Carousel centres its items with content at −444 and the first item 42 to the
            // right of it.
            Assert.Equal(-444f, content.position.x, 2);
            Assert.Equal(-444f + 42f, items[0].transform.position.x, 2);

            GameObject tapped = null, dragged = null;
            carousel.OnSelectDuplicateItem += item => tapped = item;
            carousel.OnDragItem += item => dragged = item;
            // A tap on an item fires OnSelectDuplicateItem with that item.
            TapAt(items[2].transform.position.x, 50);
            Assert.Same(items[2], tapped);

            Drag(items[5].transform.position.x, 50, 40, 0, 4);
            Assert.True(content.position.x > -440f);
            float caught = content.position.x, x = items[5].transform.position.x;
            // Pressing while the fling from the previous drag is still moving catches the content.
            // It then follows the pointer exactly, 30 left of where it was caught.
            EngineLoop.Press(x, 50);
            EngineLoop.Step();
            EngineLoop.Move(x - 30, 50);
            EngineLoop.Step();
            EngineLoop.Step();
            Assert.Equal(caught - 30, content.position.x, 1);
            EngineLoop.Release();
            Wait(3);
            // After release the content springs back to its centred x of −444, within 1.
            Assert.InRange(content.position.x, -445f, -443f);

            // A mainly vertical drag starting on an item reports that item through OnDragItem.
            Drag(items[4].transform.position.x, 50, 0, 30, 3);
            Assert.Same(items[4], dragged);

            // Only the named item shows its _selected frame; the others show _unlocked.
            carousel.SetSelectedItem("button_2");
            Assert.Equal("button_2_selected", items[2].GetComponent<tk2dSprite>().CurrentSprite.name);
            Assert.Equal("button_1_unlocked", items[1].GetComponent<tk2dSprite>().CurrentSprite.name);

            carousel.RemoveObjectAt(0);
            // Removing one item recentres the content by half a step: −444 + 74 / 2 = −407.
            Assert.Equal(-407f, content.position.x, 2);
            Assert.Equal(-407f + 42f, items[0].transform.position.x, 2);
            GameObject more = Build.Sprite("more", null, "more");
            carousel.AddObject(more);
            Assert.Equal(-444f, content.position.x, 2);
            float offset = more.transform.position.x - content.position.x;
            Drag(items[5].transform.position.x, 50, 40, 0, 4);
            // An item added later keeps its offset from the content while the strip is dragged.
            Assert.Equal(offset, more.transform.position.x - content.position.x, 2);

            Wait(3);
            // The sprite sits on a child, and the parent object is still the one the tap reports.
            GameObject withChildSprite = new GameObject("withChildSprite");
            Build.Sprite("pic", withChildSprite, "pic");
            carousel.AddObject(withChildSprite);
            TapAt(withChildSprite.transform.position.x, 50);
            Assert.Same(withChildSprite, tapped);
        }

        [Fact]
        public void ACarouselItemShowsItsFramesAndHitsWithinItsBounds()
        {
            GameObject go = Build.Sprite("item", null, "b", 100, 0);
            SB_CarouselItem item = go.AddComponent<SB_CarouselItem>();
            item.spriteName = "b";
            item.unlocked = false;
            item.isSelected = true;
            // The locked frame wins while unlocked is false, even with isSelected set. Once
            // unlocked, the frame shows _unlocked until isSelected is set again.
            Assert.Equal("b_locked", go.GetComponent<tk2dSprite>().CurrentSprite.name);
            item.unlocked = true;
            Assert.Equal("b_unlocked", go.GetComponent<tk2dSprite>().CurrentSprite.name);
            item.isSelected = true;
            Assert.Equal("b_selected", go.GetComponent<tk2dSprite>().CurrentSprite.name);

            item.SetBounds(80);
            Assert.Equal(80f, item.GetWidth());
            item.SetBounds(40, 40);
            Assert.Equal(64f, item.GetHeight());

            item.isAvailable = true;
            // The item sits at x 100. A point 5 away hits and one 15 away misses.
            Assert.True(item.CheckCollision(105, 0));
            Assert.False(item.CheckCollision(115, 0));
            item.isAvailable = false;
            // Making the item unavailable moves it to layer 2, hides its Renderer and stops any
            // hit, even at its centre.
            Assert.Equal(2, go.layer);
            Assert.False(go.GetComponent<Renderer>().enabled);
            Assert.False(item.CheckCollision(100, 0));
        }

        [Fact]
        public void Carousel2PinsLongContentClampsItsDragAndReportsItsItems()
        {
            Load("Carousels");
            Wait(0.2f);
            SB_Carousel2 strip = Find<SB_Carousel2>("Carousel2");
            Transform content = Find("Carousel2/Content").transform;
            // After 0.2 s the long content is pinned at −522.
            Assert.Equal(-522f, content.position.x, 2);

            List<string> events = new List<string>();
            strip.OnItemClicked += (c, item, e) => events.Add(e + " " + item.index);
            strip.OnItemReleased += (c, item, e) => events.Add(e + " " + item.index);
            strip.OnItemDragging += (c, item, e) => events.Add(e + " " + item.index);

            float x = strip.GetItemAt(5).gameObject.transform.position.x;
            Drag(x, -150, 30, 0, 3);
            // Dragging right from the pinned start is clamped, while the same drag left moves the
            // content 30, to −552. Each drag still reports MouseDown and MouseUp for the item.
            Assert.Equal(-522f, content.position.x, 2);
            Drag(x, -150, -30, 0, 3);
            Assert.Equal(-552f, content.position.x, 2);
            Assert.Equal(new[] { "MouseDown 5", "MouseUp 5", "MouseDown 5", "MouseUp 5" }, events);

            events.Clear();
            x = strip.GetItemAt(6).gameObject.transform.position.x;
            Drag(x, -150, 0, 15, 3);
            // A vertical drag reports Dragging as its second event. Disabling the item stops that
            // event.
            Assert.Equal("Dragging 6", events[1]);
            strip.SetItemEnabled(6, false);
            events.Clear();
            Drag(x, -150, 0, 15, 3);
            Assert.DoesNotContain("Dragging 6", events);

            ICarouselItem2 first = strip.GetItemAt(0);
            // Inserting at 0 moves the old first item to index 1. The new item is placed half a
            // sprite, 32, right of the content's x.
            strip.AddItemAt(CarouselExample.Item2("new"), 0);
            Assert.Equal(1, first.index);
            Assert.Same(first, strip.GetItemAt(1));
            GameObject added = strip.GetItemAt(0).gameObject;
            Assert.Equal(content.position.x + 32f, added.transform.position.x, 2);
            Wait(0.2f);
            events.Clear();
            TapAt(added.transform.position.x, -150);
            Assert.Equal(new[] { "MouseDown 0", "MouseUp 0" }, events);
            strip.RemoveItemAt(0);
            // Out-of-range indices clamp: −1 gives the first item and 99 gives the last.
            Assert.Same(first, strip.GetItemAt(-1));
            Assert.Same(strip.Items[strip.Items.Count - 1], strip.GetItemAt(99));

            strip.maxItemSize = 32;
            strip.Setup(new List<ICarouselItem2> { CarouselExample.Item2("a"), CarouselExample.Item2("b"), CarouselExample.Item2("c") });
            // With maxItemSize 32, each 64-unit item is scaled by 0.5. Three items with two gaps
            // of 10 make 116, so content centres at −58.
            Assert.Equal(0.5f, strip.GetItemAt(0).gameObject.transform.localScale.x);
            Assert.Equal(-(3 * 32 + 20) / 2f, content.position.x, 2);
        }

        [Fact]
        public void ADraggedItemFollowsThePointerThenFliesBackOrToItsPlace()
        {
            Load("Carousels");
            SB_DraggableContentItem item = Find<SB_DraggableContentItem>("Draggable");
            EngineLoop.Press(0, -300);
            EngineLoop.Step();
            EngineLoop.Move(100, -200);
            EngineLoop.Step();
            // Once pressed, the draggable item follows the pointer to its exact position.
            Assert.Equal(new Vector3(100, -200, 0), item.transform.position);
            EngineLoop.Release();
            EngineLoop.Step();
            Assert.Equal(SB_DraggableContentItem.STATE_PLACING, State(item));

            item.ReturnToCarousel();
            Wait(0.2f);
            Assert.Equal(SB_DraggableContentItem.STATE_MOVING_TO_INITIAL_POSITION, State(item));
            // Doubling the time scale halves the flight back, so the item is destroyed within the
            // wait. The scale is then set back to 1, because Time.timeScale is static and shared.
            Time.timeScale = 2;
            Wait(0.5f);
            Assert.True(item == null);
            Time.timeScale = 1;

            GameObject other = Build.Sprite("other", null, "other");
            Build.Collider(other, 64, 64);
            SB_DraggableContentItem placed = other.AddComponent<SB_DraggableContentItem>();
            EngineLoop.Step();
            placed.MoveToFinalPosition(new Vector2(200, 0));
            Wait(2.5f);
            // After MoveToFinalPosition the item ends exactly on the target and returns to the
            // idle state.
            Assert.Equal(new Vector3(200, 0, 0), placed.transform.position);
            Assert.Equal(SB_DraggableContentItem.STATE_IDLE, State(placed));
        }
    }
}
