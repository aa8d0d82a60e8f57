/*
 * Stateless layout helper that sets TablePosition for each Gui in list order, as a vertical stack,
 * a horizontal row, or rows that wrap at sizeX. reposition picks the mode from the two allowed
 * flags. Spacing uses each Gui's Area.Size plus offsetX or offsetY, and a UITableHeader gets no
 * vertical gap.
 */
using UnityEngine;

public class UIRepositionerForTable : MonoBehaviour
{
    public float offsetY;
    public float offsetX;
    public float startXOffset;
    public float sizeX;
    public bool repositionXallowed = false;
    public bool repositionYallowed = true;
    protected float GetOffsetUnderSlot(Gui slot)
    {
        // Only the exact type UITableHeader is matched, so subclasses of it still get offsetY.
        if (slot.GetType() == typeof(UITableHeader))
        {
            return 0f;
        }
        return offsetY;
    }
    private void repositionY(ListWithChangedEvent<Gui> guis)
    {
        Vector3 vector = Vector3.zero;
        foreach (Gui current in guis)
        {
            current.TablePosition = vector;
            float offsetUnderSlot = GetOffsetUnderSlot(current);
            Vector3 vector2 = current.Area.Size;
            // Each next slot starts below the current one by its height plus the gap; heights 40
            // and 60 with offsetY 10 place slots at y 0, -50 and -120.
            vector.y -= (vector2.y + offsetUnderSlot);
        }
    }

    private void repositionX(ListWithChangedEvent<Gui> guis)
    {
        Vector3 vector = Vector3.zero;
        foreach (Gui current in guis)
        {
            current.TablePosition = vector;
            Vector3 vector2 = current.Area.Size;
            vector.x += (vector2.x + offsetX);
        }
    }

    private void repositionXY(ListWithChangedEvent<Gui> guis)
    {
        Vector3 vector = Vector3.zero;
        vector.x = startXOffset;
        float num = 0.0f;
        foreach (Gui current in guis)
        {
            Vector3 vector2 = current.Area.Size;
            // With sizeX 300, offsetX 10 and items 100 wide, items land at x 0 and 110, and the
            // third wraps because 220 plus 100 exceeds 300.
            if (vector.x + vector2.x - startXOffset > sizeX)
            {
                vector.x = startXOffset;
                float offsetUnderSlot = GetOffsetUnderSlot(current);
                // The new row drops by the tallest height of the finished row plus the gap of the
                // item starting the new row.
                vector.y -= (num + offsetUnderSlot);
                num = 0.0f;
            }
            current.TablePosition = vector;
            if (vector2.y > num)
            {
                num = vector2.y;
            }
            vector.x += (offsetX + vector2.x);
        }
    }

    public void reposition(ListWithChangedEvent<Gui> guis)
    {
        // Setting both flags gives wrapped rows, only X gives one row, and any other combination,
        // including neither flag, gives the vertical stack.
        if (repositionXallowed && repositionYallowed)
            repositionXY(guis);
        else if (repositionXallowed)
            repositionX(guis);
        else
            repositionY(guis);
    }
}
