/*
 * Shows one mission reward in a container slot: an item sprite with its scale, a star rating and a
 * count label. It accepts a spinner reward or a megaquest, which shows a fixed treasure sprite.
 * Any other content logs an error and leaves the visuals as they were. The content is stored
 * whatever its type, so GetContent returns the latest value passed in.
 */
using UnityEngine;


public class MissionRewardLoader : FunBehaviour, IGuiContainable
{
    public UISprite itemSprite;
    public StarSetter starSetter;
    public UILabel countLabel;
    public GameObject x2;
    object loadedContent;
    /// <summary>
    /// The z of -3 is kept for every reward. Treasure rewards and megaquests move 10 units down
    /// from here.
    /// </summary>
    static Vector3 basePos = new Vector3(0, 0, -3);

    

    public void LoadFromContent(object loadContent)
    {
        var handMove = basePos;
        // Stored before the type check, so wrong content is still returned by GetContent even
        // though nothing is drawn.
        loadedContent = loadContent;
        if (!(loadContent is SpinnerItem.SpinnerItemData)) {
            if (loadContent is MissionManager.Megaquest) {
                this.itemSprite.gameObject.SetActive(true);
                handMove.y -= 10;
                this.itemSprite.cachedTransform.localPosition = handMove;
                this.starSetter.setStars(0);
                // Megaquests always show treasure sprite 5 at 0.7 scale with no stars, no count
                // and no x2 marker.
                FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(this.itemSprite, TreasureChestManager.getTreasureSprite(5), 0.7f);
                if (countLabel != null) {
                    countLabel.gameObject.SetActive(false);
            }
                if (x2 != null) {
                    x2.SetActive(false);
                }
                return;
            }
            Debug.LogError("Try load wrong item to mission reward");
            return;
        }
        SpinnerItem.SpinnerItemData spinnerItemData = loadContent as SpinnerItem.SpinnerItemData;
        
        this.itemSprite.gameObject.SetActive(true);
        if (spinnerItemData.rewardType == SpinnerItem.SpinnerItemData.RewardType.treasure) {
            handMove.y -= 10;
        }
        this.itemSprite.cachedTransform.localPosition = handMove;
        FunSingleton<NGUIManager>.Instance.LoadUISpriteProportionally(this.itemSprite, spinnerItemData.SpriteName, spinnerItemData.getScale());
        this.itemSprite.color = Color.white;
        // Stars come from the item data only for item rewards. Treasure and other reward types
        // show none.
        this.starSetter.setStars(spinnerItemData.rewardType == SpinnerItem.SpinnerItemData.RewardType.item ? spinnerItemData.data.Rating : 0);
        if (countLabel != null) {
            countLabel.text = spinnerItemData.count.ToString("0");
            // The count text is set every time but shown only for counts above 1, so a single
            // reward has no "1".
            countLabel.gameObject.SetActive(spinnerItemData.count > 1);
        }
        if (x2 != null) {
            x2.SetActive(false);
        }
    }

    public object GetContent() {
        return loadedContent;
    }

    public void returnToPool()
    {
    }

    public Vector2 getMySize()
    {
        return Vector2.zero;
    }

    public void setRolledUp()
    {
    }

    public void UpdateContent() {
    }
}
