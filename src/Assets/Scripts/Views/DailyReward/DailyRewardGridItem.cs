/*
 * Base for the tiles in the daily reward grid. Init records whether a tile is the active reward
 * and shows it collected or not through the subclass's Enable or Disable, plus a tick. Reveal
 * later turns the active tile into a collected one. ApplyImage sizes a tile image to its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class DailyRewardGridItem : MonoBehaviour 
{
    [SerializeField] Image tickImage;

    /// <summary>
    /// Set once in Init; the panel finds the one tile to reveal by this flag.
    /// </summary>
    public bool IsActiveItem { get; private set; }

    public abstract void Disable();
    public abstract void Enable();

    public virtual void Init (SMDailyReward reward, bool hasBeenCollected, bool isActiveItem)
    {
        IsActiveItem = isActiveItem;
        // The active tile comes in as not collected, so it starts disabled and without a tick
        // until Reveal.
        if (hasBeenCollected)
        {
            Enable();
        }
        else
        {
            Disable();
        }

        tickImage.gameObject.SetActive(hasBeenCollected);
    }

    public virtual void Reveal()
    {
        tickImage.gameObject.SetActive(true);
        // The tick tweens from scale 2 back to its current scale over 1 second with BackOut
        // easing.
        tickImage.transform.scaleFrom(1, new Vector3(2, 2, 2)).setEaseType(GoEaseType.BackOut);
        Enable();
    }

    protected void ApplyImage(Image targetImage, SMAsset imageAsset) {
        // A null asset leaves the target image unchanged.
        if (imageAsset != null)
        {
            var sprite = TokenAssetManager.LoadAsset<Sprite>(imageAsset.Id);

            targetImage.sprite = sprite;
            targetImage.GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }
}
