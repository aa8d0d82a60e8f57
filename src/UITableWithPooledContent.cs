/*
 * A scrolling table that instantiates only its visible rows. A content handler supplies the row
 * objects, and an instantier turns the visible ones into pooled Gui entries; rows leaving the clip
 * area go back to the pool. UpdateContent fetches content, keeps entries whose object is the same
 * reference, and records sizes. RepositionNow then lays rows out along one axis and calls
 * checkDisplayed to create or release entries. allItems, usedObjects and sizes are parallel by
 * index, with null in allItems for rows not currently built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UITableWithPooledContent : GuiRoot
{
	public UIDraggablePanel dragPanel;
	public UIPanel myPanel;
    public GuiContentHandler contentHandler;
	public GuiInstantier contentInstantier;
    public bool sorted;

	/// <summary>
	/// A null slot means the row exists in usedObjects but has no live Gui right now.
	/// </summary>
	public List<IGuiContainable> allItems = new List<IGuiContainable>();
    public List<Vector2> sizes = new List<Vector2>();
    /// <summary>
    /// positions is never shortened, but every loop is bounded by allItems.Count, so trailing
    /// entries are ignored.
    /// </summary>
    public List<Vector3> positions = new List<Vector3>();
    public List<object> usedObjects = new List<object>();

	protected UITableHeader _header;
	/// <summary>
	/// Toggling the header only re-lays out rows, without refetching content.
	/// </summary>
	public bool displayHeader{
		get => useHeader;
		set
		{
			if (useHeader != value) {
				useHeader = value;
				RepositionNow(false);
			}
		}
	}
	public bool useHeader;

	/// <summary>
	/// The header is taken from the pool on first access. A non-null presetHeaderText is localized;
	/// otherwise _headerText is used.
	/// </summary>
	public UITableHeader header
	{
		get
		{
			if (_header == null) {
                _header = FunSingleton<GuiManager>.Instance.UITableHeaderPrefab.PoolInstantiate() as UITableHeader;
                if(presetHeaderText != null){
                    _header.SetHeaderText (Language.Get(presetHeaderText), headerPivot);
                }else{
                    _header.SetHeaderText (_headerText, headerPivot);
                }
				_header.transform.parent = transform;
				_header.transform.localScale = Vector3.one;
                _header.TablePosition = basePos;
                _header.TableZposition = basePos.z;

            }
			return _header;
		}
	}

    public System.Action<int> contentUpdated;

	/// <summary>
	/// Assigning clears presetHeaderText, so a header created later uses this text too.
	/// </summary>
	public string headerText
	{
		set
		{
            presetHeaderText = null;
			if (_headerText != value) {
				_headerText = value;
				if (_header != null) {
					_header.SetHeaderText(value,headerPivot);
				}
			}
		}
	}


    public string presetHeaderText = "Offer";
	protected string _headerText = "@#@#@#@#@#@#@";

	public UIWidget.Pivot headerPivot = UIWidget.Pivot.Center;
	public bool vertical = true;
    public bool alignToPosOnUpdate = true;
    public Vector3 basePos;
    public float offsetBetween = 0;
    public Transform firsHelper;
    public Transform endHelper;


    /// <summary>
    /// The target is the row's center: vertical rows extend downward from their position, so a row
    /// at y -100 with height 40 is centered at -120. aligning stays true until movePerformed runs.
    /// </summary>
    public void alignToIndex(int index, bool instant, float strength){
        if (dragPanel == null)
        {
            return;
        }
        if(index < 0 || index >= positions.Count || index >= sizes.Count){
            Debug.LogError("wrongIndex");
            return;
        }
        aligning = true;
        Vector3 pos = positions[index];
        if(vertical)
        {
            pos.y -= sizes[index].y * 0.5f;
        }
        else
        {
            pos.x += sizes[index].x * 0.5f;
        }
		dragPanel.alignToCenter(pos, instant, new Action(movePerformed), strength);
    }
    protected override void Start()
    {
        base.Awake();
        if (dragPanel != null) {
            // Every drag move reruns checkDisplayed, so scrolling builds and releases rows.
            dragPanel.onMovePerformed = new Action(this.movePerformed);
        }
        aligning = false;
    }
    
	private void movePerformed()
	{
		checkDisplayed(false);
        aligning = false;
	}

    public bool aligning;
    public bool firstRolledUp;

    /// <summary>
    /// The visible window comes from the clip (x, y center; z, w size) in the table's local space.
    /// The first pass releases live rows outside the window with a margin; the second builds
    /// missing rows inside it. For a vertical row at y -100 with height 40, it stays live while top
    /// is at most -80 and bot is at least -160.
    /// </summary>
    public void checkDisplayed(bool updateUsed)
    {
        float top, bot;
        // The drag panel's clip is preferred; without a drag panel, myPanel's clip range is used.
        Vector4 clip = (dragPanel != null) ? dragPanel.panelClip : myPanel.clipRange;
        if (vertical)
        {

            top = clip.y - clip.w / 2 - transform.localPosition.y;
            bot = top + clip.w;
        }
        else
        {
            top = clip.x - clip.z / 2;
            bot = top + clip.z;
        }

        for (int i = 0; i < allItems.Count; i++)
        {
            if (allItems[i] != null)
            {
                if (vertical)
                {
                    if (top > positions[i].y + sizes[i].y*.5f || bot < positions[i].y - sizes[i].y*1.5f)
                    {
                        allItems[i].returnToPool();
                        allItems[i] = null;
                    }
                }
                else
                {
                    if (top <= positions[i].x + sizes[i].x * 1.5f && bot >= positions[i].x - sizes[i].x * .5f)
                    {

                    }
                    else
                    {
                        allItems[i].returnToPool();
                        allItems[i] = null;
                    }
                }
            }
        }

        for (int i = 0; i < allItems.Count; i++)
        {
            if (allItems[i] == null)
            {
                // The same window as the release test with strict bounds, so a row on the exact
                // edge is released but not rebuilt.
                if(!vertical && (top < positions[i].x + sizes[i].x * 1.5f && bot > positions[i].x - sizes[i].x * .5f) ||  
                    vertical && top < positions[i].y + sizes[i].y*.5f && bot > positions[i].y - sizes[i].y * 1.5f)
                {
                    
                    // A null result leaves the slot empty. A result that is not IGuiContainable is
                    // handed back to the pool.
                    Gui g = contentInstantier.CreateGuiFromContent(usedObjects[i]);
                    if(g == null)
                        continue;
                    if(g is IGuiContainable ){
                        allItems[i] = g as IGuiContainable;

    					g.transform.parent = transform;
    					g.transform.localScale = Vector3.one;
    					g.TablePosition = positions[i];
    					g.TableZposition = positions[i].z;
                        g.myId = i;
                        // Entries report later size changes here, which triggers a relayout.
                        g.areaOfContainableChange += sizeChangedForItem;
    					g.Show();

    					// An entry is rolled up when its recorded size exceeds its actual size by
    					// more than 0.01 along the axis, or when it is the first row on a full
    					// update with firstRolledUp set. Its position is reapplied afterwards.
    					if (((vertical && sizes[i].y > allItems[i].getMySize().y + .01f)||(!vertical && sizes[i].x > allItems[i].getMySize().x + .01f)||(updateUsed && firstRolledUp && i == 0)))
                        {
                            allItems[i].setRolledUp();
                            g.TablePosition = positions[i];
                        }
                        if(g is GuiElement){
    						(g as GuiElement).panel = dragPanel;
    					}
                        if(g.HasArea && (g.Area) is GuiAreaSimple){
                        var col =((g.Area) as GuiAreaSimple).AreaCollider;
                            if(col != null){
                                var stuckDP = col.GetComponent<UIDragPanelContents>();
                                if(stuckDP != null){
                                    stuckDP.changeDraggablePanel();
                                }
                            }
                        }
                    }
                    else{
                        g.MarkAsPoolFree();
                    }
                    continue;
                }
            }
            else if (updateUsed)
            {
                allItems[i].UpdateContent();
                if(allItems[i] is Gui){
                    Gui g = allItems[i] as Gui;
                    g.TablePosition = positions[i];
                }
            }
        }
    }

    /// <summary>
    /// Live entries report their own size, and missing ones are estimated by the instantier. sizes
    /// grows as needed and must cover every row before RepositionNow reads it.
    /// </summary>
    public void setAllSizes()
    {
        for (int i = 0; i < allItems.Count; i++)
        {
            Vector2 t; 
            if (allItems[i] == null)
            {
                t = contentInstantier.getDimsForItem(usedObjects[i]);
            }
            else
            {
                t = allItems[i].getMySize();
            }
            if (sizes.Count <= i)
            {
                sizes.Add(t);
            }
            else
            {
                sizes[i] = t;
            }
        }
    }

    /// <summary>
    /// Fetching content runs the handler again, which in the handlers above resets their tallies
    /// and fires listeners. Rows are compared in order with Equals, unlike the reference matching
    /// in UpdateContent.
    /// </summary>
    public bool needUpdate
    {
        get
        {
            List<object> usingCont = contentHandler.GetContentToBeDisplayed();
            if (sorted)
            {
                usingCont.Sort();
            }
            if (usedObjects == null || usedObjects.Count != usingCont.Count)
            {
                return true; // count difference
            }
            else
            {
                for (int i = 0; i < usingCont.Count; i++)
                {
                    if (!usedObjects[i].Equals(usingCont[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public override void UpdateContent()
    {
        List<object> usingCont = contentHandler.GetContentToBeDisplayed();
        if (sorted)
        {
            usingCont.Sort();
        }
        // reusingCont is index-aligned with the new content. A live entry whose object is the same
        // reference moves to the new index, and its old slot is nulled so it is not pooled below.
        List<IGuiContainable> reusingCont = new List<IGuiContainable>(usingCont.Count);
        for (int i = 0; i < usingCont.Count; i++)
        {
            for (int j = 0; j < usedObjects.Count; j++)
            {
                if (allItems[j] != null && usedObjects[j] == usingCont[i])
                {
                    reusingCont.Add(allItems[j]);
                    if(allItems[j] is Gui)(allItems[j] as Gui).myId = i;
                    allItems[j] = null;
                }
            }
            // When there is no match, a null keeps the indices aligned, and checkDisplayed builds
            // the row later if it is visible.
            if (reusingCont.Count <= i)
            {
                reusingCont.Add(null);
            }
        }
        // Whatever is still live had no match in the new content and is released.
        for (int i = 0; i < allItems.Count; i++)
        {
            if (allItems[i] != null)
            {
                allItems[i].returnToPool();
            }
        }
        allItems = reusingCont;
        usedObjects = usingCont;
        // Sizes must be recorded before RepositionNow, which advances the layout by sizes[i].
        setAllSizes();
        RepositionNow(true);
        if (contentUpdated != null)
        {
            contentUpdated(usingCont.Count);
        }
    }
    public override void ShowStarted()
    {
        base.ShowStarted();
        if (dragPanel != null) {
            dragPanel.AlignToPos(true, true);
        }
    }

    /// <summary>
    /// Releases every live entry and the header, and empties the parallel lists.
    /// </summary>
    public virtual void hideAllItems()
	{
		for (int i = 0; i < allItems.Count; i++) {
		    if(allItems[i] != null){
				allItems[i].returnToPool ();
			}
		}
        allItems.Clear ();
		usedObjects.Clear ();
        sizes.Clear ();
        if (_header != null) {
			_header.MarkAsPoolFree ();
            _header = null;
        }
	}

	public override void FreeResources ()
	{
		hideAllItems ();
		base.FreeResources ();
	}
    public override void HideFinished()
    {
        base.HideFinished();
        hideAllItems();
    }

    /// <summary>
    /// A relayout runs only when the size really changed, and it passes false so live rows are not
    /// refreshed.
    /// </summary>
    public void sizeChangedForItem(int index)
    {
        Vector2 newH = allItems[index].getMySize();
        if (newH != sizes[index])
        {
            sizes[index] = newH;
            RepositionNow(false);
        }
    }

    public void sizeChangedForItem(IGuiContainable item)
    {
        for (int i = 0; i < allItems.Count; i++)
        {
            if (allItems[i] == item)
            {
                sizeChangedForItem(i);
            }
        }
    }

    /// <summary>
    /// On a full update the move callback is unhooked, so aligning the panel does not run
    /// checkDisplayed mid-layout; it is rehooked afterwards. Rows advance down when vertical and
    /// right when horizontal from basePos, after the header's space. For example, with basePos y 0,
    /// a header of 30, offsetBetween 5 and rows of 40, row 0 sits at -35 and row 1 at -80.
    /// </summary>
    public void RepositionNow(bool updateUsed)
    {
		if (updateUsed && dragPanel != null)
		{
			dragPanel.onMovePerformed -= new Action (movePerformed);
		}
        Vector3 pointer = basePos;
        if (vertical)
        {
            // firsHelper is placed before the first row, by its own scale, to mark the start of
            // the content.
            pointer.y += firsHelper.localScale.y;
            pointer.x -= transform.localPosition.x;
        }
        else{
            pointer.x -= firsHelper.localScale.x;
            pointer.y += transform.localPosition.y;
        }
        firsHelper.localPosition = pointer;
        pointer = basePos;
        if (useHeader)
        {
            Vector2 dim = header.Area.Size;
            if (vertical)//-
            {
                pointer.y -= dim.y + offsetBetween;
            }
            else//+
            {
                pointer.x += dim.x + offsetBetween;
            }
        }else if(_header != null){
            _header.MarkAsPoolFree();
            _header = null;
        }

        for (int i = 0; i < allItems.Count; i++)
        {
            if (positions.Count > i)
            {
                // The per-content offset shifts only the row's stored position; the running
                // pointer advances without it.
                positions[i] = pointer + contentInstantier.getOffset(usedObjects[i]);
            }
            else
            {
                positions.Add(pointer + contentInstantier.getOffset(usedObjects[i]));
            }

            if (allItems[i] != null)
            {
                Gui g = allItems[i] as Gui;
                if (g != null)
                {
					g.TablePosition = positions[i];
                    g.TableZposition = basePos.z;
                }
            }
            if (vertical)//-
            {
                pointer.y -= sizes[i].y + offsetBetween;
            }
            else//+
            {
                pointer.x += sizes[i].x + offsetBetween;
            }
        }

		// endHelper is placed past the last row, to mark the end of the content.
		if (vertical)//-
		{
            pointer.y -= endHelper.localScale.y;
			pointer.x -= transform.localPosition.x;
		}
		else//+
		{
            pointer.x += endHelper.localScale.x;
			pointer.y += transform.localPosition.y;
		}
        endHelper.localPosition = pointer;

		if (dragPanel != null)
		{
			// A full update snaps alignment when the table is hidden or alignToPosOnUpdate is set;
			// otherwise the panel is only kept within bounds.
			if (updateUsed && (!this.IsShowed || alignToPosOnUpdate))
			{
				dragPanel.AlignToPos (true, true);
			}
			else
			{
				dragPanel.RestrictWithinBounds (false);
			}
		}



        if (updateUsed && dragPanel != null)
        {
            dragPanel.onMovePerformed += new Action (movePerformed);
        }
        // Visibility runs last, once positions and sizes are final.
        checkDisplayed (updateUsed);
    }

}
