using System;
using UnityEngine;

#region - Support

/// <summary>
/// Edge insets is used to indicate the space that has been involved to stop a UniWebView from show on/to.
/// </summary>
[Serializable]
public class UniWebViewEdgeInsets
{

    /// <summary>
    /// The top edge of the insets.
    /// </summary>
    public int top;

    /// <summary>
    /// The left edge of the insets.
    /// </summary>
    public int left;

    /// <summary>
    /// The bottom edge of the insets.
    /// </summary>
    public int bottom;

    /// <summary>
    /// The right edge of the insets.
    /// </summary>
    public int right;

    /// <summary>
    /// If the set values should be interpreted as percentage or exact size value.
    /// </summary>
    public bool insetsAsPercentage = true;

    /// <summary>
    /// Defines a insets that can inform UniWebView the page should not be covered by any point outside this insets.
    /// </summary>
    /// <param name="aTop">The top value of the insets.</param>
    /// <param name="aLeft">The left value of the insets.</param>
    /// <param name="aBottom">The bottom value of the insets.</param>
    /// <param name="aRight">The right value of the insets.</param>
    /// <param name="insAsPercentage">If all values should be interpreted as percentage (0-100).</param>
    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight, bool insAsPercentage)
	{
	    // Raw arguments are stored first because the percentage branch below reads and overwrites
	    // these same fields.
	    top = aTop;
	    left = aLeft;
	    bottom = aBottom;
	    right = aRight;

	    insetsAsPercentage = insAsPercentage;
	    // In percentage mode the fields become pixel coordinates measured from the left and top
	    // screen edges, not inset widths. On a 1000x800 screen, (10, 10, 20, 20) gives top 80,
	    // left 100, bottom 640 and right 800.
	    if (insetsAsPercentage)
	    {
	        var _screenScale = 1f;
	        var _leftSidePercentage = left * _screenScale / 100f;
	        var _rightSidePercentage = (100 - right) * _screenScale / 100f;
	        var _topSidePercentage = top * _screenScale / 100f;
	        var _bottomSidePercentage = (100 - bottom) * _screenScale / 100f;

	        // The int cast truncates toward zero, so fractional pixels are dropped. Screen size is
	        // read only here, so later resolution changes are not reflected.
	        left = (int)(Screen.width * _leftSidePercentage);
	        right = (int)(Screen.width * _rightSidePercentage);
	        top = (int)(Screen.height * _topSidePercentage);
	        bottom = (int)(Screen.height * _bottomSidePercentage);
	    }
	}

    /// <summary>
    /// Returns the hash code of the insets.
    /// </summary>
    /// <returns>The hash code for the insets.</returns>
    public override int GetHashCode()
    {
        // Only the four edges are hashed, matching Equals. Insets with the same sum share a hash,
        // and the sum wraps silently on int overflow in the default unchecked context.
        return (top + left + bottom + right).GetHashCode ();
    }

    /// <summary>
    /// Verifies if this instance is equivalent to a obj.
    /// </summary>
    /// <returns><c>true</c>, if the two instances are the same, <c>false</c> otherwise.</returns>
    /// <param name="obj">The other instance to compare.</param>
    public override bool Equals(System.Object obj)
    {
        // The exact type check keeps a subclass instance from comparing equal to a base instance.
        if (obj == null || GetType () != obj.GetType ()) {
            return false;
        }
        UniWebViewEdgeInsets other = (UniWebViewEdgeInsets)obj;
        // insetsAsPercentage is ignored, so equality covers only the stored, possibly converted,
        // values.
        return (top == other.top) && (left == other.left) && (bottom == other.bottom) && (right == other.right);
    }

    /// <summary>
    /// Returns a string representation of this edge insets instance.
    /// </summary>
    /// <returns>a string representation of this edge insets instance.</returns>
    public override string ToString()
    {
        return "t: " + top + ", l: " + left + ", b: " + bottom + ", r: " + right;
    }

    /// <summary>
    /// Comparison of two inset values
    /// </summary>
    /// <param name="inset1">First inset</param>
    /// <param name="inset2">Second inset</param>
    /// <returns>True if inset1 and insets2 are in the same size, false otherwise</returns>
    public static bool operator == (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2)
    {
        // ReferenceEquals avoids re-entering this operator. Two nulls are equal, while one null
        // and one instance are not.
        if (ReferenceEquals (inset1, null)) {
            return ReferenceEquals (inset2, null);
        }
        return inset1.Equals (inset2);
    }

    /// <summary>
    /// Comparison of two inset values
    /// </summary>
    /// <param name="inset1">First inset</param>
    /// <param name="inset2">Second inset</param>
    /// <returns>True if inset1 and insets2 are in different size, false otherwise</returns>
    public static bool operator != (UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2)
    {
        return !(inset1 == inset2);
    }
}

/// <summary>
/// Defines the layout of UniWebView.
/// </summary>
[Serializable]
public class UniWebViewLayout
{

    /// <summary>
    /// The fixed width.
    /// </summary>
    public int width;

    /// <summary>
    /// The fixed height.
    /// </summary>
    public int height;

    /// <summary>
    /// WebView position X as a percentage of the container's width.
    /// </summary>
    public float percentageX;

    /// <summary>
    /// WebView height as a percentage of the container's height.
    /// </summary>
    public float percentageHeight = 1.0f;

    /// <summary>
    /// WebView position Y as a percentage of the container's height.
    /// </summary>
    public float percentageY = 0.5f;

    /// <summary>
    /// Init a UniWebViewLayout item with existing values.
    /// </summary>
    /// <param name="w">The width of the UniWebView.</param>
    /// <param name="h">The height of the UniWebView.</param>
    /// <param name="pH">The height of the UniWebView, percentage of the containter's height.</param>
    /// <param name="pX">The x of the UniWebView, percentage of the containter's width.</param>
    /// <param name="pY">The y of the UniWebView, percentage of the containter's height.</param>
    public UniWebViewLayout(int w, int h, float pH, float pX, float pY)
    {
        // Values are stored as given, with no range checks, and replace the field initializers.
        width = w;
        height = h;
        percentageHeight = pH;
        percentageX = pX;
        percentageY = pY;
    }

    /// <summary>
    /// Returns a string representation of this UniWebViewLayout instance.
    /// </summary>
    /// <returns>A string representing this frame instance.</returns>
    public override string ToString()
    {
        return "w: " + width + ", h: " + height + ", pH: " + percentageHeight + ", pX: " + percentageX + ", pY: " + percentageY;
    }

}

#endregion
