/*
 * Vertical table that stacks its sub-guis top to bottom with SlotsOffset between them and can put
 * a pooled header in the first slot. InitialiseObject creates the header when UseHeader is set and
 * then lays out the slots. HeaderText stores the title so a header created later gets it too.
 * After layout, spriteHelper is moved to the bottom of the stack.
 */
using UnityEngine;

public class UITableDynamic : GuiRootRepositioned
{
    public string HeaderText
    {
        set
        {
            // The value is discarded with an error when the header is disabled, so UseHeader must
            // be set first.
            if (!UseHeader)
            {
                Debug.LogError("header is disabled");
            }
            else
            {
                this._categoryName = value;
                if (HeaderInstance != null)
                {
                    HeaderInstance.SetHeaderText(value, UIWidget.Pivot.Center);
                }
            }
        }
    }

    public override void InitialiseObject()
    {
        base.InitialiseObject();
        if (UseHeader)
        {
            CreateHeader();
        }
        Reposition();
    }

    public void CreateHeader()
    {
        // headerCreated guards against adding a second header.
        if (!headerCreated)
        {
            HeaderInstance = (UITableHeader)FunSingleton<GuiManager>.Instance.UITableHeaderPrefab.PoolInstantiate();
            HeaderInstance.SetHeaderText(this._categoryName, UIWidget.Pivot.Center);
            AddToNewSlotAtSlotPosition(HeaderInstance, 0);
            headerCreated = true;
        }
    }

    private int NewSlotPositionNumber
    {
        get
        {
            return SubGuisInstantiated.Count;
        }
    }

    protected void AddToNewSlotAtSlotPosition(Gui subGui, int slotNumber)
    {
        AddSubGui(subGui);
        // Swaps the new item with the one at slotNumber, so the item that was first moves to the
        // end instead of every item shifting down.
        SubGuisInstantiated.Swap(SubGuisInstantiated.Count - 1, slotNumber);
    }

    protected override void InitialiseAddedSubgui(Gui subGui)
    {
        // Reparents the item under the table and resets its scale and table position before base
        // initialisation.
        subGui.transform.parent = base.transform;
        subGui.transform.localScale = Vector3.one;
        subGui.TablePosition = Vector3.zero;
        base.InitialiseAddedSubgui(subGui);
    }

    protected virtual int GetOffsetUnderSlot(Gui slot)
    {
        if (slot.GetType() == typeof(UITableHeader))
        {
            return 0;
        }
        return SlotsOffset;
    }

    public void RepositionNow()
    {
        Reposition();
    }

    protected override void Reposition()
    {
        Vector3 vector = Vector3.zero;
        foreach (Gui current in SubGuisInstantiated)
        {
            current.TablePosition = vector;
            current.TableZposition = this.baseZposition;
            int offsetUnderSlot = GetOffsetUnderSlot(current);
            Vector3 vector2 = current.Area.Size;
            // Slots of heights 50 and 50 with SlotsOffset 10 sit at y 0 and -60, and spriteHelper
            // lands at -120, just past the last gap.
            vector.y -= (vector2.y + (float)offsetUnderSlot);
        }
        if (spriteHelper != null)
        {
            spriteHelper.localPosition = vector;
        }
    }
    protected string _categoryName;
    public int SlotsOffset;
    public float baseZposition;
    public bool UseHeader;
    protected UITableHeader HeaderInstance;
    protected bool headerCreated;
    public Transform spriteHelper;
}
