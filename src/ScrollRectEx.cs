/*
 * Subclasses ScrollRect without adding anything; it behaves as a plain ScrollRect.
 */
using UnityEngine.UI;

public class ScrollRectEx : ScrollRect
{
}
