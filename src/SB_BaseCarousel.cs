/*
 * Runs a horizontal carousel of item GameObjects under a child "Content" layer, which scrolls
 * within a rectangle taken from a "CarouselBounds" child and the tk2d screen extents. Start finds
 * the content layer and builds the bounds, so it must run before SetupItems lays items out and
 * records each one as an SB_CarouselDataItem in _items. Each frame, Update does just one of three
 * things, in this order of priority: an eased scroll animation started by the Scroll methods, a
 * resize animation that slides items and the content layer toward their targetPos after items are
 * added or removed, or pointer handling for dragging, momentum, edge bounce and press-and-hold
 * selection. Every method that moves things directly copies the current positions back into
 * targetPos and _targetPos, so that the resize animation does not pull them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ValnoNor.Base;
using ValnoNor.Utils;

public class SB_BaseCarousel : SB_Base
{
    public delegate void OnSelectItemEvent(GameObject objectReference);
    public event OnSelectItemEvent OnSelectItem;

    /// <summary>
    /// Raised by SelectItem, through NotifyItemDrag, with the selected item's GameObject. This
    /// happens each time a press-and-hold commits a selection.
    /// </summary>
    public delegate void OnDragItemEvent(GameObject objectReference);
    public event OnDragItemEvent OnDragItem;

    public enum AlignmentMode
    {
        HORIZONTAL,
        VERTICAL,
    }

    /// <summary>
    /// The world-unit space added after each item when laying out. SetCarouselWidth subtracts it
    /// once, so the total width has no trailing gap.
    /// </summary>
    public float _gap = 10.0f;

    /// <summary>
    /// Width cap that ScaleObject applies to scaled items. Any value of zero or less turns the cap
    /// off.
    /// </summary>
    public float _maxWidth = -1;

    /// <summary>
    /// Position codes for GetPosition, ScrollToPoint, ScrollFromTo, ScrollOn and PlaceAtPoint. Only
    /// LEFT, RIGHT, OFF_LEFT and OFF_RIGHT have cases in GetPosition, and any other code resolves
    /// to the content layer's current position.
    /// </summary>
    public const int POSITION_TOP = 0;
    public const int POSITION_BOTTOM = 1;
    public const int POSITION_LEFT = 2;
    public const int POSITION_RIGHT = 3;
    public const int POSITION_OFF_TOP = 4;
    public const int POSITION_OFF_BOTTOM = 5;
    public const int POSITION_OFF_LEFT = 6;
    public const int POSITION_OFF_RIGHT = 7;
    
    public AlignmentMode alignment;

    /// <summary>
    /// Holds SB_CarouselDataItem components in layout order. The list index is the item number used
    /// for selection, so removing entries with ClearItemAt shifts the numbers of later items.
    /// </summary>
    ArrayList _items = new ArrayList();

    /// <summary>
    /// World-space rectangle built by SetupBounds or SetupBoundsWithYVals. Its x range limits
    /// scrolling, and its y range is the band in which pointer hits count.
    /// </summary>
    Bounds bounds;
    Bounds unscaledBounds;

    /// <summary>
    /// Total width of the active items, gaps between them included. _carouselMax is set to the same
    /// value and gives the right-hand scroll limit.
    /// </summary>
    float _carouselWidth = 0;
    float _carouselMax = 0;
    float _carouselMin = 0;

    /// <summary>
    /// Parent of every item. Scrolling moves this layer, while add and remove animations move the
    /// items inside it.
    /// </summary>
    GameObject _contentLayer;

    /// <summary>
    /// False when all the content fits inside bounds.size.x. In that case drags set no scroll
    /// speed, and ScrollToPoint and ScrollFromTo do nothing.
    /// </summary>
    bool _scrollable;

    /// <summary>
    /// Resting position the resize animation moves the content layer toward.
    /// </summary>
    Vector3 _targetPos;
    /// <summary>
    /// World units per second used by the resize animation. At 1000 and 60 fps, that is about 16.7
    /// units per frame.
    /// </summary>
    float _snapSpeed = 1000;

    /// <summary>
    /// Per-frame x displacement of the content layer, taken from the last drag sample and not
    /// scaled by deltaTime. _scrollDecel takes it back toward zero at that many units per second
    /// once the drag ends.
    /// </summary>
    float _scrollSpeed = 0;
    float _scrollMax = 500;
    bool _mouseDown = false;
    bool _dragging = false;
    float _dragDist = 50;
    float _scrollDecel = 100;
    /// <summary>
    /// Recent pointer positions while the pointer is held, capped at _dragSensitivity entries. Only
    /// the newest entry is read.
    /// </summary>
    ArrayList _lastDrags = new ArrayList();
    int _dragSensitivity = 20;
    /// <summary>
    /// Fraction of the speed kept, with its sign reversed, when a scroll hits either edge.
    /// </summary>
    public float _bounce = 0.2f;

    bool _dragable = true;

    /// <summary>
    /// Seconds the pointer has stayed on the candidate item. With _itemHoldRate at 0.001, one
    /// further frame on the same item is normally enough to select it.
    /// </summary>
    float _itemHold = 0.0f;
    float _itemHoldRate = 0.001f;
    GameObject _selectedItem;
    /// <summary>
    /// _itemSelected is the candidate under the pointer, not yet committed. _selectedItemNum is the
    /// committed selection, and -1 means none.
    /// </summary>
    int _itemSelected = -1;
    int _selectedItemNum = -1;
    /// <summary>
    /// Factor applied to an item's base scale while it is selected.
    /// </summary>
    public float _selectScale = 1.2f;

    public bool useOffsetY = false;
    bool lockOffsetYTop = false;

    public bool buttonMode = false;
    /// <summary>
    /// When set, SetupItems places items at z 51 instead of 1.
    /// </summary>
    public bool masked = false;

    /// <summary>
    /// Pointer position at press time. It is compared against isScrollingDist to tell a tap from a
    /// scroll.
    /// </summary>
    Vector3 _initialPos;
    /// <summary>
    /// State for DoScrolling. _startTime is absolute Time.time, while _endTime holds a duration in
    /// seconds.
    /// </summary>
    bool _movingToPoint = false;
    Vector3 _startPos;
    Vector3 _endPos;
    float _startTime;
    float _endTime;

    /// <summary>
    /// Set by AddObjectAt and RemoveItemAt. Update clears it and sets it again for as long as
    /// anything is still moving.
    /// </summary>
    bool _resizing = false;
    bool _returning = false;

    /// <summary>
    /// Content layer position captured in Start and restored by ClearCarousel and
    /// MoveOutOfCarousel.
    /// </summary>
    Vector3 _carouselInitialPos;

    /// <summary>
    /// Transform.Find returns null if the "Content" child is missing, and reading .gameObject on
    /// that null throws. Both the content layer and bounds must exist before SetupItems or any
    /// scroll call.
    /// </summary>
    protected override void Start()
    {
        _contentLayer = this.transform.Find("Content").gameObject;

        _carouselInitialPos = _contentLayer.transform.position;

        SetupBounds();
    }

    /// <summary>
    /// While true, Update returns at once, freezing animation and input.
    /// </summary>
    public bool Paused = false;

    public int GetItemCount()
    {
        return _items.Count;
    }

    /// <summary>
    /// Rebuilds bounds and takes the current positions as the new targets, so a finished scroll or
    /// placement is not undone by the resize animation. DoScrolling and PlaceAtPoint call it.
    /// </summary>
    public void CarouselMove()
    {
        SetupBounds();
        _targetPos = _contentLayer.transform.position;
        for (int i = 0; i < _items.Count; i++)
        {
            SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[i];
            citem.targetPos = citem.item.transform.position;
        }
    }

    /// <summary>
    /// -100000 is the value for "unset". While it is unset, IsInCarousel tests the full bounds
    /// rectangle instead.
    /// </summary>
    float _carouselHeight = -100000;
    public void SetCarouselHeight(float ch)
    {
        _carouselHeight = ch;
    }

    public bool useOffsetX = true;
    public float offsetXLeft = 120;
    public float offsetXRight = 10;
    public float offsetYTop = 500;
    public float offsetYBottom = 10;
    bool lockOffsetXMin = true;
    bool lockOffsetXMax = true;
    bool lockOffsetYBottom = true;
    /// <summary>
    /// Builds bounds in coordinates centred on the screen. For example, with a screen width of
    /// 1024, offsetXLeft 120 and offsetXRight 10, xmin is 120, xmax is 1014 and the width is 894,
    /// so the centre x is 120 + 447 - 512 = 55. Sizes not overridden by offsets come from the
    /// marker's local scale, with z set to 0. The marker is then deactivated.
    /// </summary>
    public void SetupBounds()
    {
        GameObject boundsObj = this.transform.Find("CarouselBounds").gameObject;

        Vector3 tpos = boundsObj.transform.position;
        Vector3 tscale = new Vector3(boundsObj.transform.localScale.x, boundsObj.transform.localScale.y);

        float screenWidthInWorldUnits = tk2dCamera.Instance.ScreenExtents.width;

        if (useOffsetX)
        {
            float xmin = offsetXLeft;
            float xmax = screenWidthInWorldUnits - offsetXRight;
            float width = xmax - xmin;
            tpos = new Vector3(xmin + width / 2 - screenWidthInWorldUnits / 2, tpos.y, tpos.z);
            tscale = new Vector3(width, tscale.y, tscale.z);
        }
        if (useOffsetY)
        {
            float ymin = offsetYBottom;
            float ymax = tk2dCamera.Instance.ScreenExtents.height - offsetYTop;
            float height = ymax - ymin;
            tpos = new Vector3(tpos.x, ymin + height / 2 - tk2dCamera.Instance.ScreenExtents.height / 2, tpos.z);
            tscale = new Vector3(tscale.x, height, tscale.z);
        }

        print("set bounds(" + tpos + "," + tscale + ")");

        bounds = new Bounds(tpos, tscale);

        boundsObj.SetActive(false);
    }

    /// <summary>
    /// Sets every item's y to the bottom of the "CarouselBackground" sprite plus ypos, keeping x
    /// and z. It also updates targetPos, so the resize animation leaves the new y in place.
    /// </summary>
    public void LockItemsToBottom(float ypos)
    {
        for (int i = 0; i < _items.Count; i++)
        {
            SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[i];

            Bounds cibounds = citem.item.GetComponent<SB_CarouselDataItem>().GetBounds();

            GameObject ClipBg = this.transform.Find("CarouselBackground").gameObject;

            tk2dBaseSprite tmpSprite = ClipBg.GetComponent<tk2dBaseSprite>();

            // The bottom is the sprite's y minus its whole untrimmed height.
            float bottom = ClipBg.transform.position.y - tmpSprite.GetUntrimmedBounds().size.y;
            citem.item.transform.position = new Vector3(citem.item.transform.position.x, bottom+ypos, citem.item.transform.position.z);
            citem.targetPos = citem.item.transform.position;
        }
    }

    /// <summary>
    /// Same x handling as SetupBounds, but the vertical band comes from the arguments and
    /// useOffsetY is ignored. For example, with ymin 10, ymax 210 and a screen height of 768, the
    /// height is 200 and the centre y is 10 + 100 - 384 = -274.
    /// </summary>
    public void SetupBoundsWithYVals(float ymin, float ymax)
    {
        GameObject boundsObj = this.transform.Find("CarouselBounds").gameObject;

        Vector3 tpos = boundsObj.transform.position;
        Vector3 tscale = new Vector3(boundsObj.transform.localScale.x, boundsObj.transform.localScale.y);

        float screenWidthInWorldUnits = tk2dCamera.Instance.ScreenExtents.width;

        if (useOffsetX)
        {
            float xmin = offsetXLeft;
            float xmax = screenWidthInWorldUnits - offsetXRight;
            float width = xmax - xmin;
            tpos = new Vector3(xmin + width / 2 - screenWidthInWorldUnits / 2, tpos.y, tpos.z);
            tscale = new Vector3(width, tscale.y, tscale.z);
        }

        float height = ymax - ymin;
        tpos = new Vector3(tpos.x, ymin + height / 2 - tk2dCamera.Instance.ScreenExtents.height / 2, tpos.z);
        tscale = new Vector3(tscale.x, height, tscale.z);

        bounds = new Bounds(tpos, tscale);

        boundsObj.SetActive(false);
    }

    /// <summary>
    /// Only HORIZONTAL lays items out. Each item adds half its scaled width before it is placed and
    /// half plus _gap after, so xpos marks the item's centre. For example, two items 100 wide at
    /// scale 1 with a gap of 10 get centres at 50 and 160, and a total width of 210. Items are
    /// appended to _items.
    /// </summary>
    public void SetupItems(List<GameObject> items)
    {
        if (alignment == AlignmentMode.HORIZONTAL)
        {

            float xpos = 0;

            foreach (GameObject item in items)
            {
                // Scale first, so that the localScale.x read in the next lines already includes
                // any fit-to-height or _maxWidth reduction.
                this.ScaleObject(item);

                xpos += item.GetComponent<SB_CarouselDataItem>().GetBounds().size.x * item.transform.localScale.x/2;
                item.transform.parent = _contentLayer.transform;
                float zpos = 1;
                if (masked)
                {
                    zpos = 51;
                }
                // Subtracting the item's bounds centre x puts the visible centre, not the pivot,
                // at xpos. The y is centred in the carousel band.
                item.transform.position = new Vector3(xpos - item.GetComponent<SB_CarouselDataItem>().GetBounds().center.x, bounds.center.y, zpos);

                // Stores the unscaled width. GetItemAtPoint multiplies it by citem.scale for hit
                // testing.
                item.GetComponent<SB_CarouselDataItem>().SetCarouselWidth(item.GetComponent<SB_CarouselDataItem>().GetBounds().size.x);

                xpos += item.GetComponent<SB_CarouselDataItem>().GetBounds().size.x * item.transform.localScale.x/2 + _gap;

                SB_CarouselDataItem citem = item.GetComponent<SB_CarouselDataItem>();
                citem.item = item;
                _items.Add(citem);

                // The base scale, reused for width sums, hit tests and restoring size after
                // selection.
                citem.scale = item.transform.localScale.x;

                citem.targetPos = item.transform.position;
            }

            SetCarouselWidth();

            // Places the content layer so the row is centred on the bounds. Moving the layer also
            // moves the items already parented to it.
            _targetPos = new Vector3(bounds.center.x - _carouselWidth / 2, _contentLayer.transform.position.y, _contentLayer.transform.position.z);


            _contentLayer.transform.position = _targetPos;
        }

        // Refreshes every item's target after the content layer has moved. Otherwise the next
        // resize pass would slide the items back.
        for (int i = 0; i < _items.Count; i++)
        {
            SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[i];
            citem.targetPos = citem.item.transform.position;
        }

        _targetPos = _contentLayer.transform.position;
    }

    /// <summary>
    /// Shows a hidden item again and, for HORIZONTAL, shifts every later item right at once by the
    /// item's scaled width plus _gap, whether or not that later item is active. An index that is
    /// already active does nothing. Setting _resizing lets Update move the content layer toward the
    /// _targetPos chosen by SetCarouselWidth.
    /// </summary>
    public void AddObjectAt(int index)
    {
        SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[index];

        if (!citem.active)
        {
            if (alignment == AlignmentMode.HORIZONTAL)
            {
                float xpos = 0;

                for (int i = index; i < _items.Count; i++)
                {
                    SB_CarouselDataItem cur_item = (SB_CarouselDataItem)_items[i];

                    Bounds cur_bounds = cur_item.item.GetComponent<SB_CarouselDataItem>().GetBounds();

                    if (i == index)
                    {
                        cur_item.active = true;
                        cur_item.item.SetActive(true);

                        // The shift is based on the stored citem.scale, read before ScaleObject
                        // runs on the item.
                        xpos = cur_bounds.size.x * cur_item.scale + _gap;

                        ScaleObject(cur_item.item);
                    }
                    else
                    {
                        cur_item.item.transform.position = new Vector3(cur_item.targetPos.x + xpos, cur_item.targetPos.y, cur_item.item.transform.position.z);
                        cur_item.targetPos = cur_item.item.transform.position;
                    }
                }
            }

            SetCarouselWidth();

            _resizing = true;

        }

    }

    /// <summary>
    /// For HORIZONTAL, it first shrinks the item to fit the bounds height, then caps its width at
    /// _maxWidth. For example, an item 300 high in a band 150 high gets scale 0.5, and then 400 ×
    /// 0.5 = 200 exceeds a _maxWidth of 150, so the scale becomes 150 / 400 = 0.375.
    /// forceScaleInCarousel replaces either result with the item's own scale. When neither limit is
    /// exceeded, localScale is left as it is.
    /// </summary>
    void ScaleObject(GameObject obj)
    {
        SB_CarouselDataItem titem = obj.GetComponent<SB_CarouselDataItem>();
        // This local variable hides the field, so the carousel's rectangle is reached as
        // this.bounds below.
        Bounds bounds = titem.GetBounds();

        float scale;

        if (alignment == AlignmentMode.HORIZONTAL)
        {
            scale = 1;
            if (bounds.size.y > this.bounds.size.y)
            {
                scale = this.bounds.size.y / bounds.size.y;
                if (titem.forceScaleInCarousel)
                {
                    scale = titem.scale;
                }
                obj.transform.localScale = new Vector3(scale, scale, 1);
            }

            if (_maxWidth > 0)
            {
                if (bounds.size.x * scale > _maxWidth)
                {
                    scale = _maxWidth / bounds.size.x;
                    if (titem.forceScaleInCarousel)
                    {
                        scale = titem.scale;
                    }
                    obj.transform.localScale = new Vector3(scale, scale, 1);
                }
            }

            return;
        }

    }

    /// <summary>
    /// Sums scaled width plus _gap for active items, then removes the final gap. When the total
    /// fits within the bounds width, it turns scrolling off and targets a centred layer position.
    /// With no active items, the width comes out as -_gap.
    /// </summary>
    void SetCarouselWidth()
    {
        float xpos = 0;

        if (alignment == AlignmentMode.HORIZONTAL)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[i];
                Bounds cur_bounds = citem.item.GetComponent<SB_CarouselDataItem>().GetBounds();

                if (citem.isActive())
                {
                    xpos += cur_bounds.size.x * citem.scale + _gap;
                }
            }

            _carouselWidth = xpos - _gap;

            _carouselMax = _carouselWidth;

            _scrollable = true;
            if (_carouselWidth <= bounds.size.x)
            {
                _scrollable = false;
                _targetPos = new Vector3(bounds.center.x - _carouselWidth / 2, _contentLayer.transform.position.y, _contentLayer.transform.position.z);
            }
            else
            {

            }
        }
    }

    /// <summary>
    /// Finds the entry by reference and stops by pushing i past the end. When there is no match,
    /// nothing happens.
    /// </summary>
    public void RemoveItem(SB_CarouselDataItem tobj, bool imediate = false)
    {
        int num = -1;

        for (int i = 0; i < _items.Count; i++)
        {
            SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[i];

            if (tobj == citem)
            {
                num = i;
                i = _items.Count;
            }
        }

        if (num >= 0)
        {
            RemoveItemAt(num, imediate);
        }
    }

    /// <summary>
    /// Hides an active item and moves the targetPos of every later item left by the item's scaled
    /// width plus _gap, taking y from the current position. With imediate set, the items jump there
    /// now. Otherwise Update's resize pass slides them at _snapSpeed. An inactive entry is left
    /// untouched.
    /// </summary>
    public void RemoveItemAt(int num, bool imediate = false)
    {
        SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[num];
        if (citem.active)
        {
            if (alignment == AlignmentMode.HORIZONTAL)
            {
                float xpos = 0;

                for (int i = num; i < _items.Count; i++)
                {
                    SB_CarouselDataItem cur_item = (SB_CarouselDataItem)_items[i];

                    Bounds cur_bounds = cur_item.item.GetComponent<SB_CarouselDataItem>().GetBounds();

                    if (i == num)
                    {

                        xpos = cur_bounds.size.x * cur_item.scale + _gap;

                        cur_item.active = false;
                        cur_item.item.SetActive(false);
                    }
                    else
                    {
                        cur_item.targetPos = new Vector3(cur_item.targetPos.x - xpos, cur_item.item.transform.position.y, cur_item.item.transform.position.z);

                        if (imediate)
                        {
                            // cur_item.transform is the same object as cur_item.item.transform,
                            // because SetupItems stores each component's own GameObject in item.
                            cur_item.transform.position = cur_item.targetPos;
                        }
                    }

                }
            }

            SetCarouselWidth();

            if (!imediate)
            {
                _resizing = true;
            }
        }
    }

    public void ReturnItem(SB_CarouselDataItem tobj)
    {
    }

    /// <summary>
    /// Destroys every item's GameObject, empties the list, clears the selection and puts the
    /// content layer back at its Start position. Width and scrollable state are not recalculated.
    /// </summary>
    public void ClearCarousel()
    {
        while (_items.Count > 0)
        {
            ClearItemAt(0);
        }

        _selectedItemNum = -1;
        _selectedItem = null;

        _contentLayer.transform.position = _carouselInitialPos;
        _targetPos = _contentLayer.transform.position;
    }

    /// <summary>
    /// Unity's Object.Destroy takes effect at the end of the frame, but the entry leaves _items at
    /// once. Later indices shift down by one.
    /// </summary>
    public void ClearItemAt(int index)
    {
        SB_CarouselDataItem removed_item = (SB_CarouselDataItem)_items[index];
        Object.Destroy(removed_item.item);
        _items.RemoveAt(index);

        removed_item = null;
    }

    /// <summary>
    /// World y that MoveOutOfCarousel gives to the items it hands over.
    /// </summary>
    private const float BASE_LOCK_OFF = -1000;
    float baseLockPos = -1000;

    /// <summary>
    /// Hands every item to targ instead of destroying it. Each one is reactivated, reset to scale 1
    /// and moved to world y BASE_LOCK_OFF, keeping its x and z. The list ends empty and the
    /// carousel resets like ClearCarousel.
    /// </summary>
    public void MoveOutOfCarousel(GameObject targ)
    {
        while (_items.Count > 0)
        {
            SB_CarouselDataItem removed_item = (SB_CarouselDataItem)_items[0];

            removed_item.active = true;
            removed_item.item.SetActive(true);
            removed_item.item.transform.localScale = new Vector3(1, 1, 1);
            removed_item.gameObject.transform.parent = targ.transform;

            removed_item.gameObject.transform.position = new Vector3(removed_item.gameObject.transform.position.x, BASE_LOCK_OFF, removed_item.gameObject.transform.position.z);

            _items.RemoveAt(0);
        }

        _selectedItemNum = -1;
        _selectedItem = null;

        _contentLayer.transform.position = _carouselInitialPos;
        _targetPos = _contentLayer.transform.position;
    }

    /// <summary>
    /// Returns the index of the first active item whose horizontal span contains the point, with
    /// the point inside the band strictly between the bounds' min and max y, and -1 otherwise. For
    /// example, an item at x 200 with a stored width of 100 and scale 0.5 covers 175 to 225.
    /// </summary>
    private int GetItemAtPoint(Vector3 pos)
    {
        if (alignment == AlignmentMode.HORIZONTAL)
        {
            if (pos.y > bounds.min.y && pos.y < bounds.max.y)
            {
                for (int i = 0; i < _items.Count; i++)
                {
                    SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[i];

                    if (citem.isActive())
                    {
                        float x = citem.transform.position.x;

                        float carouselWidth = citem.GetCarouselWidth() / 2 * citem.scale;

                        if (pos.x >= x - carouselWidth && pos.x <= x + carouselWidth)
                        {
                            return i;
                        }
                    }
                }
            }
        }

        return -1;
    }

    public SB_CarouselDataItem GetItemAtIndex(int num)
    {
        return (SB_CarouselDataItem)_items[num];
    }

    /// <summary>
    /// _intialItem is the item under the pointer at press time. It is cleared to -1 once the
    /// pointer moves more than isScrollingDist from the press point, leaves the items or leaves the
    /// carousel, or when a different item gets selected.
    /// </summary>
    int _intialItem = -1;
    float isScrollingDist = 10;
    /// <summary>
    /// Returns the selection only if it is the same item that was pressed and the pointer has not
    /// scrolled away. When both values are -1, GetSelected returns null.
    /// </summary>
    public SB_CarouselDataItem GetTapped()
    {
        if (_intialItem == _selectedItemNum)
        {
            return GetSelected();
        }
        return null;
    }

    public SB_CarouselDataItem GetSelected()
    {
        if (_selectedItemNum >= 0 && _selectedItemNum < _items.Count)
        {
            return (SB_CarouselDataItem)_items[_selectedItemNum];
        }
        return null;
    }

    /// <summary>
    /// Once SetCarouselHeight has set a height, any point below it counts, x is ignored, and the
    /// bounds are never checked. Otherwise the point must lie strictly inside bounds.
    /// </summary>
    public bool IsInCarousel(Vector3 pos)
    {   
        if(_carouselHeight > -100000)
        {
            if(pos.y < _carouselHeight)
            {
                return true;
            }
        }
        
        else if (pos.x > bounds.min.x && pos.x < bounds.max.x && pos.y > bounds.min.y && pos.y < bounds.max.y)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Empties the drag history one entry at a time.
    /// </summary>
    private void ResetDrag()
    {
        while (_lastDrags.Count > 0)
        {
            _lastDrags.RemoveAt(0);
        }
    }

    /// <summary>
    /// Drops only the candidate and its hold time. The committed selection is kept.
    /// </summary>
    private void ResetItem()
    {
        _itemSelected = -1;
        _itemHold = 0;
    }

    private void MoveToPoint(GameObject obj, Vector3 pos, float spd)
    {
        float dist = SB_Utils.GetDistance(obj.transform.position, pos);

        if (dist < spd * Time.deltaTime)
        {
            obj.transform.position = new Vector3(pos.x, obj.transform.position.y, obj.transform.position.z);
        }
        else
        {
            float base_dist = pos.x - obj.transform.position.x;

            float use_dist = spd * Time.deltaTime;

            obj.transform.position = new Vector3(obj.transform.position.x + base_dist / dist * use_dist, obj.transform.position.y, obj.transform.position.z);

            float new_base_dist = pos.x - obj.transform.position.x;
            if ((new_base_dist < 0 && base_dist > 0) || (base_dist < 0 && new_base_dist > 0))
            {
                obj.transform.position = new Vector3(pos.x, obj.transform.position.y, obj.transform.position.z);
            }
        }
    }

    /// <summary>
    /// The checks are ordered: Paused, then _returning, then an eased scroll, then the resize
    /// animation, then input. While a scroll or resize is running, pointer input is ignored.
    /// </summary>
    private void Update()
    {
        if (Paused)
        {
            return;
        }

        if (_returning)
        {
            return;
        }
        if (_movingToPoint)
        {
            _movingToPoint = DoScrolling();
        }
        else
        {
            //check if resizing
            if (_resizing)
            {
                // The flag is cleared first. Any item or layer still short of its target sets it
                // again, so the animation continues next frame.
                _resizing = false;
                //for each item
                for (int i = 0; i < _items.Count; i++)
                {
                    SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[i];

                    if (alignment == AlignmentMode.HORIZONTAL)
                    {
                        // Moves each item toward targetPos.x at _snapSpeed, and snaps it to the
                        // target once it reaches or passes it.
                        if (citem.targetPos.x < citem.item.transform.position.x)
                        {

                            citem.item.transform.position = new Vector3(citem.item.transform.position.x - Time.deltaTime * _snapSpeed, citem.item.transform.position.y, citem.item.transform.position.z);

                            if (citem.targetPos.x >= citem.item.transform.position.x)
                            {
                                citem.item.transform.position = new Vector3(citem.targetPos.x, citem.item.transform.position.y, citem.item.transform.position.z);
                            }
                            else
                            {
                                _resizing = true;
                            }
                        }
                        else if (citem.targetPos.x > citem.item.transform.position.x)
                        {
                            citem.item.transform.position = new Vector3(citem.item.transform.position.x + Time.deltaTime * _snapSpeed, citem.item.transform.position.y, citem.item.transform.position.z);

                            if (citem.targetPos.x <= citem.item.transform.position.x)
                            {
                                citem.item.transform.position = new Vector3(citem.targetPos.x, citem.item.transform.position.y, citem.item.transform.position.z);
                            }
                            else
                            {
                                _resizing = true;
                            }
                        }

                    }
                }

                //content layer position
                if (!_resizing)
                {
                    // Vector3's != uses Unity's approximate comparison, but only x is stepped
                    // here. A target differing just in y or z therefore stops the animation
                    // without moving the layer.
                    if (_contentLayer.transform.position != _targetPos)
                    {

                        if (alignment == AlignmentMode.HORIZONTAL)
                        {
                            if (_targetPos.x > _contentLayer.transform.position.x)
                            {
                                //content layer position
                                _contentLayer.transform.position = new Vector3(_contentLayer.transform.position.x + (Time.deltaTime * _snapSpeed), _contentLayer.transform.position.y, _contentLayer.transform.position.z);

                                _resizing = true;

                                if (_targetPos.x < _contentLayer.transform.position.x)
                                {
                                    // Snapping copies the whole _targetPos, so y and z are taken
                                    // from it as well.
                                    _contentLayer.transform.position = _targetPos;
                                }


                            }
                            else if (_targetPos.x < _contentLayer.transform.position.x)
                            {

                                //content layer position
                                _contentLayer.transform.position = new Vector3(_contentLayer.transform.position.x - (Time.deltaTime * _snapSpeed), _contentLayer.transform.position.y, _contentLayer.transform.position.z);

                                _resizing = true;

                                if (_targetPos.x > _contentLayer.transform.position.x)
                                {
                                    _contentLayer.transform.position = _targetPos;
                                }

                            }
                        }

                        //for each item
                        if (_resizing)
                        {
                            for (int i = 0; i < _items.Count; i++)
                            {
                                SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[i];
                                citem.targetPos = citem.item.transform.position;
                            }
                        }
                    }
                }
            }
            else
            {
                // The pointer is converted through Camera.main. z is not used for hit testing, and
                // the x and y of the result are compared with world bounds.
                Vector3 tPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                if (_dragable)
                {
                    // A new press clears the drag history and the candidate, stops momentum, and
                    // records the pressed item and position for tap detection.
                    if (Input.GetMouseButtonDown(0))
                    {
                        _mouseDown = true;
                        ResetDrag();
                        ResetItem();
                        _lastDrags.Add(tPos);
                        _scrollSpeed = 0;

                        _intialItem = GetItemAtPoint(tPos);
                        _initialPos = tPos;
                    }
                    else if (Input.GetMouseButtonUp(0))
                    {
                        _mouseDown = false;
                    }

                    // Cleared every frame. It becomes true again only while the button is held
                    // inside the carousel, and momentum decays only while it is false.
                    _dragging = false;
                    if (_mouseDown)
                    {
                        if (IsInCarousel(tPos))
                        {
                            if (alignment == AlignmentMode.HORIZONTAL)
                            {
                                if (_scrollable)
                                {
                                    // The speed is the x change since the previous sample this
                                    // frame, so a drag keeps its last per-frame delta as momentum
                                    // after release.
                                    Vector3 lastPos = (Vector3)_lastDrags[_lastDrags.Count - 1];

                                    _scrollSpeed = tPos.x - lastPos.x;
                                }
                            }

                            _lastDrags.Add(tPos);
                            if (_lastDrags.Count > _dragSensitivity)
                            {
                                _lastDrags.RemoveAt(0);
                            }


                            //check if scrolling

                            float tdist = SB_Utils.GetDistance(tPos, _initialPos);
                            if (tdist > isScrollingDist)
                            {
                                _intialItem = -1;
                            }

                            //check items
                            _dragging = true;
                            // A first frame over an item makes it the candidate, and a later frame
                            // on the same item builds hold time and selects it. SelectItem clears
                            // the candidate again, so a steady hold keeps re-selecting the item
                            // and raising OnDragItem every other frame.
                            int itemNum = GetItemAtPoint(tPos);
                            if (itemNum >= 0)
                            {
                                if (itemNum == _itemSelected)
                                {
                                    _itemHold += Time.deltaTime;
                                    if (_itemHold >= _itemHoldRate)
                                    {
                                        SelectItem(_itemSelected);
                                    }
                                }
                                else
                                {
                                    _itemSelected = itemNum;
                                }
                            }
                            else
                            {
                                ResetItem();
                                _intialItem = -1;
                            }
                        }
                        else
                        {
                            _intialItem = -1;
                        }
                    }
                }

                // Linear decay toward zero. A speed of 5 with _scrollDecel at 100 shrinks by about
                // 1.67 per frame at 60 fps, stopping in 3 frames.
                if (!_dragging)
                {
                    if (_scrollSpeed > 0)
                    {
                        _scrollSpeed -= Time.deltaTime * _scrollDecel;
                        if (_scrollSpeed < 0)
                        {
                            _scrollSpeed = 0;
                        }
                    }
                    else if (_scrollSpeed < 0)
                    {
                        _scrollSpeed += Time.deltaTime * _scrollDecel;
                        if (_scrollSpeed > 0)
                        {
                            _scrollSpeed = 0;
                        }
                    }
                }



                //move items
                if (_scrollSpeed != 0)
                {
                    // Scrolling left of bounds.min.x or past the far end clamps the layer to the
                    // edge and reverses speed scaled by _bounce, so with _bounce 0.2 a speed of 30
                    // becomes -6.
                    float xPos = _contentLayer.transform.position.x;
                    // The left limit puts the start of the content at bounds.min.x. The right
                    // limit, bounds.max.x - _carouselMax, puts the end at bounds.max.x. For
                    // example, with max.x 400 and a width of 1000, the layer stops at -600.
                    if (xPos + _scrollSpeed > bounds.min.x)
                    {
                        _scrollSpeed = _scrollSpeed * -_bounce;
                        _contentLayer.transform.position = new Vector3(bounds.min.x, _contentLayer.transform.position.y, _contentLayer.transform.position.z);
                    }
                    else if (xPos + _scrollSpeed < 0 - _carouselMax + bounds.max.x)
                    {
                        _scrollSpeed = _scrollSpeed * -_bounce;
                        _contentLayer.transform.position = new Vector3(0 - _carouselMax + bounds.max.x, _contentLayer.transform.position.y, _contentLayer.transform.position.z);
                    }
                    else
                    {
                        _contentLayer.transform.position = new Vector3(_contentLayer.transform.position.x + _scrollSpeed, _contentLayer.transform.position.y, _contentLayer.transform.position.z);
                    }

                    //update items to be synced with conent
                    for (int i = 0; i < _items.Count; i++)
                    {
                        SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[i];
                        citem.targetPos = citem.item.transform.position;
                    }

                    _targetPos = _contentLayer.transform.position;
                }
                else
                {

                }
            }
        }
    }

    /// <summary>
    /// Eases the layer in x and y from _startPos to _endPos over _endTime seconds, with quadratic
    /// ease-in for the first half and ease-out for the second. For example, with a change of 400
    /// over 1 s, it is at 50 after 0.25 s and at 350 after 0.75 s. When the time is up, it snaps to
    /// _endPos, resyncs targets and returns false. A duration of 0 finishes on the first frame.
    /// </summary>
    private bool DoScrolling()
    {
        float tt = (Time.time - _startTime);
        float x = 0;
        float y = 0;
        float changeX = _endPos.x - _startPos.x;
        float changeY = _endPos.y - _startPos.y;

        tt = tt / (_endTime / 2);
        if (tt < 1)
        {
            //ease in quad
            x = (changeX / 2 * tt * tt) + _startPos.x;
            y = (changeY / 2 * tt * tt) + _startPos.y;
        }
        else
        {

            //ease out quad
            tt--;
            x = -(changeX / 2) * ((tt) * (tt - 2) - 1) + _startPos.x;
            y = -(changeY / 2) * ((tt) * (tt - 2) - 1) + _startPos.y;
        }

        _contentLayer.transform.position = new Vector3(x, y, _contentLayer.transform.position.z);

        if (Time.time >= (_startTime + _endTime))
        {
            _contentLayer.transform.position = _endPos;
            CarouselMove();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Animates from the current position to GetPosition(pos). Without scrolling it only clears
    /// _movingToPoint.
    /// </summary>
    public void ScrollToPoint(int pos, float time)
    {

        if (_scrollable)
        {
            _movingToPoint = true;

            _startPos = _contentLayer.transform.position;
            _endPos = GetPosition(pos);

            _startTime = Time.time;
            _endTime = time;
        }
        else
        {
            _movingToPoint = false;
        }
    }

    /// <summary>
    /// Moves the layer to the start position at once, then animates to the end. Without scrolling
    /// it does nothing.
    /// </summary>
    public void ScrollFromTo(int spos, int epos, float time)
    {

        if (_scrollable)
        {
            _movingToPoint = true;

            _startPos = GetPosition(spos);
            _contentLayer.transform.position = _startPos;
            _endPos = GetPosition(epos);

            _startTime = Time.time;
            _endTime = time;
        }
        else
        {
            _movingToPoint = false;
        }
    }

    /// <summary>
    /// Starts even when the content is not scrollable, and then ends centred. For LEFT, the start
    /// is -(max + width), which equals twice the width, for example -1000 for a width of 500. For
    /// RIGHT, the start is the bounds' right edge. Any other code keeps whatever _startPos was last
    /// set.
    /// </summary>
    public void ScrollOn(int epos, float time)
    {
        _movingToPoint = true;

        if (epos == POSITION_LEFT)
        {
            _startPos = new Vector3(0 - (_carouselMax + _carouselWidth), _contentLayer.transform.position.y, _contentLayer.transform.position.z);
        }
        else if (epos == POSITION_RIGHT)
        {
            _startPos = new Vector3(bounds.max.x, _contentLayer.transform.position.y, _contentLayer.transform.position.z);
        }

        if (_scrollable)
        {
            _endPos = GetPosition(epos);
        }
        else
        {
            _endPos = new Vector3(bounds.center.x - _carouselWidth / 2, _contentLayer.transform.position.y, _contentLayer.transform.position.z);
        }

        _contentLayer.transform.position = _startPos;

        _startTime = Time.time;
        _endTime = time;
    }

    /// <summary>
    /// Jumps straight to the position, with no animation, and makes it the resting target.
    /// </summary>
    public void PlaceAtPoint(int pos)
    {
        _contentLayer.transform.position = GetPosition(pos);

        _targetPos = _contentLayer.transform.position;

        CarouselMove();
    }

    /// <summary>
    /// LEFT puts the start of the content at bounds.min.x, and RIGHT puts its end at bounds.max.x.
    /// OFF_LEFT yields the same x as RIGHT, and OFF_RIGHT puts the start of the content at
    /// bounds.max.x. Every case keeps the layer's current y and z.
    /// </summary>
    private Vector3 GetPosition(int pos)
    {
        switch (pos)
        {
            case POSITION_LEFT:
                return new Vector3(bounds.min.x, _contentLayer.transform.position.y, _contentLayer.transform.position.z);
            case POSITION_RIGHT:
                return new Vector3(0 - _carouselMax + bounds.max.x, _contentLayer.transform.position.y, _contentLayer.transform.position.z);
            case POSITION_OFF_LEFT:
                return new Vector3(0 - _carouselMax + bounds.max.x, _contentLayer.transform.position.y, _contentLayer.transform.position.z);
            case POSITION_OFF_RIGHT:
                return new Vector3(bounds.max.x, _contentLayer.transform.position.y, _contentLayer.transform.position.z);
        }
        return _contentLayer.transform.position;
    }

    /// <summary>
    /// Restores the item's base scale uniformly on all three axes before the selection is cleared.
    /// </summary>
    public void UnselectItem()
    {
        if (_selectedItemNum >= 0)
        {
            SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[_selectedItemNum];
            _selectedItem.transform.localScale = new Vector3(citem.scale, citem.scale, citem.scale);
        }

        _selectedItemNum = -1;
        _selectedItem = null;
    }

    /// <summary>
    /// The previous selection is always cleared first, so pressing a locked item leaves nothing
    /// selected. The scale check stops the enlargement from compounding when the same item is
    /// selected again.
    /// </summary>
    private void SelectItem(int num)
    {
        UnselectItem();

        SB_CarouselDataItem citem = (SB_CarouselDataItem)_items[num];

        if (!citem.locked)
        {
            _selectedItemNum = num;

            _selectedItem = citem.item;

            if (_selectedItem.transform.localScale.x == citem.scale)
            {
                _selectedItem.transform.localScale = new Vector3(citem.scale * _selectScale, citem.scale * _selectScale, citem.scale * _selectScale);
            }

            NotifyItemDrag();

            ResetItem();

            // Selecting an item other than the pressed one means the press can no longer count as
            // a tap.
            if (_selectedItemNum != _intialItem)
            {
                _intialItem = -1;
            }
        }
    }

    public void ReturnItem(int id)
    {
    }

    /// <summary>
    /// Stops pointer input and clears the selection. Any remaining _scrollSpeed still decays and
    /// moves the layer, and scroll and resize animations still run.
    /// </summary>
    public void Disable()
    {
        _dragable = false;
        _dragging = false;
        UnselectItem();
    }

    /// <summary>
    /// Recalculates _scrollable with the same width rule as SetCarouselWidth, and forgets any held
    /// button.
    /// </summary>
    public void Enable()
    {
        _dragable = true;
        _dragging = false;
        _mouseDown = false;
        _scrollable = true;
        if (_carouselWidth <= bounds.size.x)
        {
            _scrollable = false;
        }
    }

    private void NotifyItemSelect()
    {
        if (_selectedItem != null && OnSelectItem != null)
        {
            OnSelectItem(_selectedItem);
        }
    }

    private void NotifyItemDrag()
    {
        if (_selectedItem != null && OnDragItem != null)
        {
            OnDragItem(_selectedItem);
        }
    }

    /// <summary>
    /// ClearCarousel needs _items and _contentLayer, so it has to run before they are set to null.
    /// The handlers are dropped so this object no longer holds references to subscribers.
    /// </summary>
    void OnDestroy()
    {
        ClearCarousel();
        _items = null;
        _contentLayer = null;
        _lastDrags = null;
        _selectedItem = null;
        OnSelectItem = null;
        OnDragItem = null;

        Debug.LogError("CAROUSEL REMOVED");
    }

}
