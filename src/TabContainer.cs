/*
 * Tab strip that shows one screen at a time through a SwitchingGuiContainer and marks the selected
 * tab. A click on a tab switches the screen and then restyles the tabs; Show and switchToNum
 * restyle only. SwitchTabs swaps sprites, colors and draw depth between the old and new tab,
 * disables the selected tab's collider so it can't be clicked again, and then updateLine stretches
 * the left and right line pieces to each side of the selected tab. Switcher and Tabs must be set
 * before Awake.
 */
using UnityEngine;

public class TabContainer : Gui
{
    public SwitchingGuiContainer Switcher;
    public Tab[] Tabs;
    public Tab SelectedTab;
    public Tab DefaultTab;
    public Color ActiveTabColor;
    public Color InactiveTabColor;
    public bool useColor;
    public Transform leftTransform;
    public Transform rightTransform;
    public bool useSprite = true;
    public string selectedSprite = "menu-tab-active";
    public string deselectedSprite = "menu-tab";
    public UIRoot root;

    /// <summary>
    /// Returns the assigned UIRoot, or finds one in the scene on first use and caches it in root.
    /// </summary>
    public UIRoot rootSave
    {
        get
        {
            if (root == null)
            {
                root = (FindObjectOfType(typeof(UIRoot)) as UIRoot);
            }
            return root;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        if (Switcher == null)
        {
            Debug.LogError("You have to set the Switcher property!!");
        }
        for (int i = 0; i < Tabs.Length; i++)
        {
            // Copies the loop index so each click handler keeps its own tab instead of the final
            // value of i.
            int copy = i;
            UIEventListener.Get(Tabs[i].gameObject).onClick += (o) => { changeScreenToTab(Tabs[copy]); };
        }
    }

    public override void Show()
    {
        base.Show();
        // Each Show reselects DefaultTab, so earlier selection is not kept between showings.
        SwitchTabs(DefaultTab);
    }

    public void switchToNum(int num)
    {
        // Out-of-range numbers are ignored; this restyles the tab without switching the screen.
        if (Tabs.Length > num)
        {
            SwitchTabs(Tabs[num]);
        }
    }

    public void changeScreenToTab(Tab tab)
    {
        // Tabs without an associated screen still get selected, but the visible screen stays the
        // same.
        if (tab.AssociatedScreen != null)
        {
            Switcher.SwitchToGui(tab.AssociatedScreen);
        }
        SwitchTabs(tab);
    }

    public void switchDefaultTab(int num)
    {
        // Takes effect on the next Show, which selects DefaultTab.
        DefaultTab = Tabs[num];
    }

    private void SwitchTabs(Tab newTab)
    {
        if (useSprite)
        {
            if (SelectedTab != null)
            {
                SelectedTab.Background.spriteName = deselectedSprite;
            }
            newTab.Background.spriteName = selectedSprite;
        }
        if (useColor)
        {
            // Backgrounds carrying UILabelOnOff keep their own color; any TweenAlpha on the new
            // tab is stopped so it can't override the highlight.
            if (SelectedTab != null && SelectedTab.Background.GetComponent<UILabelOnOff>() == null)
            {
                SelectedTab.Background.color = InactiveTabColor;
            }
            if (newTab.Background.GetComponent<UILabelOnOff>() == null)
            {
                newTab.Background.color = ActiveTabColor;
            }
            TweenAlpha component = newTab.Background.GetComponent<TweenAlpha>();
            if (component != null)
            {
                component.enabled = false;
            }
        }
        if (SelectedTab != null)
        {
            // Swaps draw depth so the selected tab takes the depth the previous selection had, and
            // the previous tab becomes clickable again.
            int depth = newTab.Background.depth;
            newTab.Background.depth = SelectedTab.Background.depth;
            SelectedTab.Background.depth = depth;
            SelectedTab.ButtonCollider.enabled = true;
        }
        SelectedTab = newTab;
        // The selected tab's collider is disabled, so clicking it again does nothing until another
        // tab is chosen.
        SelectedTab.ButtonCollider.enabled = false;
        updateLine();
    }

    private void updateLine()
    {
        if (SelectedTab != null)
        {
            // Sums local x offsets from the background up to this container, which assumes the tab
            // sits under this transform in the hierarchy.
            float x = SelectedTab.transform.localPosition.x + SelectedTab.Background.cachedTransform.localPosition.x;
            for (Transform transform = SelectedTab.transform.parent; transform != base.transform; transform = transform.parent)
            {
                x += transform.localPosition.x;
            }
            // Half of the background's x scale gives the tab's left and right edges; num is then
            // reused as half the root width.
            float num = SelectedTab.Background.cachedTransform.localScale.x * 0.5f;
            float num2 = x - num;
            float num3 = x + num;
            num = rootSave.getDimensions().x * 0.5f;
            if (leftTransform != null)
            {
                Vector3 localPosition = leftTransform.localPosition;
                localPosition.x = num2;
                leftTransform.localPosition = localPosition;
                localPosition = leftTransform.localScale;
                // With root width 1000 (half 500) and a tab spanning x 100 to 300, the left piece
                // sits at 100 with width 600 and the right piece sits at 300 with width 200.
                localPosition.x = num + num2;
                leftTransform.localScale = localPosition;
            }
            if (rightTransform != null)
            {
                Vector3 localPosition2 = rightTransform.localPosition;
                localPosition2.x = num3;
                rightTransform.localPosition = localPosition2;
                localPosition2 = rightTransform.localScale;
                localPosition2.x = num - num3;
                rightTransform.localScale = localPosition2;
            }
        }
        else
        {
            float x2 = rootSave.getDimensions().x;
            if (leftTransform != null)
            {
                Vector3 localPosition3 = leftTransform.localPosition;
                localPosition3.x = 0f;
                leftTransform.localPosition = localPosition3;
                localPosition3 = leftTransform.localScale;
                localPosition3.x = x2;
                leftTransform.localScale = localPosition3;
            }
            if (rightTransform != null)
            {
                Vector3 localPosition4 = leftTransform.localPosition;
                localPosition4.x = 100000f;
                leftTransform.localPosition = localPosition4;
                localPosition4 = leftTransform.localScale;
                localPosition4.x = 0.0001f;
                leftTransform.localScale = localPosition4;
            }
        }
    }

    public void enableButtons(bool enable)
    {
        for (int i = 0; i < Tabs.Length; i++)
        {
            // A tab is clickable only when enable is true and its screen isn't already showing; a
            // tab without a screen is clickable unless it is the selected tab.
            Tabs[i].ButtonCollider.enabled = (enable && (Tabs[i].AssociatedScreen != null ? !Tabs[i].AssociatedScreen.IsShowed : Tabs[i] != SelectedTab));
        }
    }
}
