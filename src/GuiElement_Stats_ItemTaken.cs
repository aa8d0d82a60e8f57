/*
 * Shows one taken inventory item on a stats screen and plays a staged reveal for it.
 * LoadFromContent fills the item view and count and picks the final alpha. ShowStarted resets the
 * tweens and either puts the element straight into its final layout or hides it above its slot.
 * ShowFinished then drops the sprite in, fades the labels, shows the badges and runs the "+N"
 * count animation, which raises showAnimationComplete. Update plays the particles once waitAnim
 * seconds after the reveal starts, and increaseNum must be called before the reveal to arm the
 * "+N" step.
 */
using System;
using UnityEngine;

public class GuiElement_Stats_ItemTaken : GuiElementWithContent
{

    public GuiItem guiItem;

    public UILabel TakenCount;

    public Transform shadow;

    public Transform rightHelper;

    public GameObject newLabel;

    public GameObject x2;

    /// <summary>
    /// When true the element starts hidden and animates in with particles; when false ShowStarted
    /// lays it out in its final state and showFinishedRutine does nothing.
    /// </summary>
    public bool canParticles = true;

    private TakenItemElementContent TypedContent;

    /// <summary>
    /// Working copy of the sprite's local position; only y is changed, to 150 for the hidden start
    /// or -35 for the resting place.
    /// </summary>
    private Vector3 oldPos = Vector3.zero;

    private TweenPosition tp;

    private TweenScale ts;

    private float finalAlpha = 1f;

    /// <summary>
    /// Alpha tween slots: 0 for the sprite, 1 for the name, 2 for the count and 3 for the increase
    /// label, kept so ShowStarted can disable them.
    /// </summary>
    private TweenAlpha[] ta = new TweenAlpha[4];

    public ParticleSystem particles;

    [SerializeField]
    public float waitAnim;

    /// <summary>
    /// Seconds since the reveal began; float.MinValue means stopped, because adding frame deltas to
    /// it never gets past waitAnim.
    /// </summary>
    public float myTime = -3.40282347E+38f;

    private bool canShowincrease;

    private int targetNum;

    public UILabel increaseLabel;

    private TweenPosition tpI;

    public event Action showAnimationComplete;

    public override void LoadFromContent(object loadContent)
    {
        base.LoadFromContent(loadContent);
        // The content must be a TakenItemElementContent, or this cast throws.
        this.TypedContent = (TakenItemElementContent)this.ElementContent;
        this.guiItem.LoadFromContent(this.TypedContent.inventoryItem);
        if (this.TakenCount != null)
        {
            this.TakenCount.text = string.Format("{0}", this.TypedContent.TakenCount);
        }
        if (this.newLabel != null)
        {
            // Places the new badge 15 units above the item name on z 0, hidden until the reveal
            // decides whether to show it.
            Vector3 localPosition = this.guiItem.UILabelName.cachedTransform.localPosition;
            localPosition.z = 0f;
            localPosition.y += 15f;
            this.newLabel.transform.localPosition = localPosition;
            this.newLabel.SetActive(false);
        }
        this.finalAlpha = 1f;
        // Ingredients are dimmed to 0.4 alpha unless the mine manager can save dug items; every
        // other item type keeps 1.
        if (this.TypedContent.inventoryItem is InventoryItemIngredient)
        {
            if (InGameSerializedSingleton<MineManager>.Instance.canSaveDiggedItems)
            {
                this.finalAlpha = 1f;
                return;
            }
            this.finalAlpha = 0.4f;
        }
    }

    public override void ShowStarted()
    {
        base.ShowStarted();
        // Stops tweens left over from an earlier show so they do not overwrite the reset values
        // set below.
        if (this.tp != null)
        {
            this.tp.enabled = false;
        }
        if (this.ts != null)
        {
            this.ts.enabled = this.canParticles;
        }
        for (int i = 0; i < this.ta.Length; i++)
        {
            if (this.ta[i] != null)
            {
                this.ta[i].enabled = false;
            }
        }
        if (this.tpI != null)
        {
            this.tpI.setBeforStartAndDisable();
        }
        if (this.increaseLabel != null)
        {
            this.increaseLabel.alpha = 0f;
        }
        // Without particles, the shadow is set to 185x36 and the sprite to y -35, all at
        // finalAlpha, with no animation.
        if (!this.canParticles)
        {
            this.guiItem.UILabelName.alpha = this.finalAlpha;
            if (this.TakenCount != null)
            {
                this.TakenCount.alpha = this.finalAlpha;
            }
            this.shadow.localScale = new Vector3(185f, 36f, 1f);
            this.oldPos = this.guiItem.UIItemSprite.cachedTransform.localPosition;
            this.oldPos.y = -35f;
            this.guiItem.UIItemSprite.cachedTransform.localPosition = this.oldPos;
            this.guiItem.UIItemSprite.alpha = this.finalAlpha;
        }
        else
        {
            // With particles everything starts invisible, with the shadow shrunk to nearly zero
            // and the sprite raised to y 150, ready for showFinishedRutine to tween it in.
            this.guiItem.UILabelName.alpha = 0f;
            if (this.TakenCount != null)
            {
                this.TakenCount.alpha = 0f;
            }
            this.shadow.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            this.oldPos = this.guiItem.UIItemSprite.cachedTransform.localPosition;
            this.oldPos.y = 150f;
            this.guiItem.UIItemSprite.cachedTransform.localPosition = this.oldPos;
            this.guiItem.UIItemSprite.alpha = 0f;
        }
        this.particles.Clear();
        UIDragPanelContents component = base.GetComponent<UIDragPanelContents>();
        if (component != null)
        {
            component.changeDraggablePanel();
        }
        if (this.x2 != null)
        {
            this.x2.SetActive(false);
        }
    }

    public override void ShowFinished()
    {
        base.ShowFinished();
        this.showFinishedRutine();
    }

    public void showFinishedRutine()
    {
        if (this.canParticles)
        {
            this.oldPos.y = -35f;
            // The sprite fades in over 0.15 s and drops to y -35 over 0.25 s, starting 0.1 s and
            // 0.15 s after waitAnim; with waitAnim 0.5 the drop ends at 0.9 s.
            this.ta[0] = TweenAlpha.Begin(this.guiItem.UIItemSprite.gameObject, 0.15f, this.finalAlpha, this.waitAnim + 0.1f);
            this.tp = TweenPosition.Begin(this.guiItem.UIItemSprite.gameObject, 0.25f, this.oldPos, this.waitAnim + 0.15f);
            // When the drop lands, a sound plays and the name and count fade in over 0.2 s; when
            // the name has faded in, the badges appear and the increase animation starts.
            this.tp.onFinished = delegate (UITweener tween)
            {
                ParticlesPlayer.particlePlayer.playSound(ParticlesPlayer.particlePlayer.itemSound, 0.7f);
                this.ta[1] = TweenAlpha.Begin(this.guiItem.UILabelName.gameObject, 0.2f, this.finalAlpha, 0f);
                if (this.TakenCount != null)
                {
                    this.ta[2] = TweenAlpha.Begin(this.TakenCount.gameObject, 0.2f, this.finalAlpha, 0f);
                }
                this.ta[1].onFinished = delegate (UITweener tw)
                {
                    // The new badge shows only if InventoryOfMaxTakenItems holds nothing under
                    // this item's name.
                    if (this.newLabel != null && !InventoryOfMaxTakenItems.Instance.anyContained(this.TypedContent.inventoryItem.name))
                    {
                        this.newLabel.SetActive(true);
                    }
                    if (this.x2 != null && SpecialInvetory.Instance.haveCoinDoubler)
                    {
                        this.x2.SetActive(true);
                    }
                    this.inceraseAnim();
                };
            };
            // The shadow grows to 185x36 with the same timing and curve as the drop, so it spreads
            // as the item lands.
            this.ts = TweenScale.Begin(this.shadow.gameObject, 0.25f, new Vector3(185f, 36f, 1f), this.waitAnim + 0.15f);
            this.ts.animationCurve = this.tp.animationCurve;
            // Starting the timer here lets Update fire the particles once waitAnim seconds have
            // passed.
            this.myTime = 0f;
        }
    }

    public override void HideStarted()
    {
        base.HideStarted();
        // Parking the timer keeps Update from starting particles after hiding has begun.
        this.myTime = float.MinValue;
    }

    public override void HideFinished()
    {
        base.HideFinished();
        this.particles.Stop();
    }

    protected override void Update()
    {
        base.Update();
        this.myTime += Time.deltaTime;
        if (this.myTime > this.waitAnim)
        {
            if (this.canParticles)
            {
                this.particles.Play();
            }
            // Particles play once per reveal; the timer stays parked until showFinishedRutine
            // resets it.
            this.myTime = float.MinValue;
        }
    }

    public void increaseNum(int byNum, int toNum)
    {
        // A zero or negative increment disables the "+N" step; the format turns 5 into "+5".
        this.canShowincrease = (byNum > 0);
        if (this.canShowincrease)
        {
            this.targetNum = toNum;
            this.increaseLabel.text = byNum.ToString("'+'0");
        }
    }

    public void inceraseAnim()
    {
        // If nothing is armed or there is no label, completion is raised at once so listeners are
        // not left waiting.
        if (!this.canShowincrease || this.increaseLabel == null)
        {
            if (this.showAnimationComplete != null)
            {
                this.showAnimationComplete();
            }
            return;
        }
        this.increaseLabel.alpha = 0f;
        // The label fades in over 0.2 s after a 0.2 s delay and then fades out the same way, while
        // it floats to (0, 90, -10) over 0.5 s.
        this.ta[3] = TweenAlpha.Begin(this.increaseLabel.gameObject, 0.2f, 1f, 0.2f);
        this.ta[3].onFinished = delegate (UITweener o)
        {
            this.ta[3] = TweenAlpha.Begin(this.increaseLabel.gameObject, 0.2f, 0f, 0.2f);
        };
        this.tpI = TweenPosition.Begin(this.increaseLabel.gameObject, 0.5f, new Vector3(0f, 90f, -10f), 0.2f);
        // When the float ends, the count shows the new total and completion is raised.
        this.tpI.onFinished = delegate (UITweener o)
        {
            this.TakenCount.text = this.targetNum.ToString("0");
            if (this.showAnimationComplete != null)
            {
                this.showAnimationComplete();
            }
        };
    }

    public bool canAdd()
    {
        // True only while InventoryOfItems holds at least one item with this name.
        return InventoryOfItems.Instance.GetAmount(this.TypedContent.inventoryItem.name) > 0;
    }

    public void removeFromSession()
    {
        InventoryOfItems.Instance.removSession(this.TypedContent.inventoryItem.name);
    }

    public override string ToString()
    {
        return string.Format("{0} + {1}", this.TypedContent.TakenCount, this.TypedContent.inventoryItem);
    }
}
