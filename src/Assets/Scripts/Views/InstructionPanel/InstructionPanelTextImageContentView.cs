/*
 * Content row with localised text next to an asset image. Init places both at given positions, and
 * InitBulleted puts the image at the origin with the text just to its right. Both size the row to
 * the taller of an estimated text height and the image height, plus 10 padding on each side.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstructionPanelTextImageContentView : MonoBehaviour
{
    public Image image;
    public LayoutElement layoutElement;
    public Text text;

    private LoadingSpinnerView loadingSpinnerView;
    private Vector2 imagePosition;

    private const float PADDING = 10;

    private bool destroyed;

    public void Init(string localeId, string assetId, Vector2 imagePosition, Vector2 textPosition)
    {
        // Must be stored before InitWithAssetImage, which reads this field for the image position.
        this.imagePosition = imagePosition;
        InitWithAssetImage(assetId);

        text.text = LocalisationManager.Get(localeId);
        text.rectTransform.anchoredPosition = textPosition;

        // Integer division: 60 characters give (60 / 28 + 1) * 30 = 90.
        float textHeight = (text.text.Length / 28 + 1) * 30;
        float imageHeight = image.rectTransform.rect.height;
        // Continuing the example, an image 80 high gives a larger value of 90, and after padding a
        // preferred height of 110.
        float requiredHeight = textHeight > imageHeight ? textHeight : imageHeight;

        // Increase by the padding constsnt on either end
        requiredHeight += 2 * PADDING;

        layoutElement.preferredHeight = requiredHeight;
    }

    public void InitBulleted(string localeId, string assetId)
    {
        image.sprite = TokenAssetManager.LoadAsset<Sprite>(assetId);
        image.rectTransform.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
        image.rectTransform.anchoredPosition = Vector2.zero;

        text.text = LocalisationManager.Get(localeId);
        // The text starts at the image's right edge plus PADDING; with a 40-wide image that is x =
        // 50.
        text.rectTransform.anchoredPosition = new Vector2( 
            image.rectTransform.anchoredPosition.x + image.rectTransform.rect.width + PADDING,
            0
        );

        // The width is set from the text rect's x, read after the move above, and fixed constants.
        // The height is fixed at 100.
        text.rectTransform.sizeDelta = new Vector2(495 - text.rectTransform.rect.x - 40, 100);

        // Same height rule as Init: the larger of text estimate and image height, plus 20.
        float textHeight = (text.text.Length / 28 + 1) * 30;
        float imageHeight = image.rectTransform.rect.height;
        float requiredHeight = textHeight > imageHeight ? textHeight : imageHeight;

        // Increase by the padding constsnt on either end
        requiredHeight += 2 * PADDING;

        layoutElement.preferredHeight = requiredHeight;
    }

    public void InitWithAssetImage(string assetId)
    {
        image.sprite = TokenAssetManager.LoadAsset<Sprite>(assetId);
        image.rectTransform.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
        // Uses the position stored by Init; called on its own, it uses whatever position was
        // stored last, or zero.
        image.rectTransform.anchoredPosition = this.imagePosition;
    }

    private void OnImageLoad(bool success)
    {
        if (destroyed)
        {
            return;
        }
        if (success)
        {
            image.enabled = true;
            image.GetComponent<RectTransform>().sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
            layoutElement.preferredHeight = image.sprite.rect.height + 2 * PADDING;
        }
        DestroyLoadingSpinnerView();
    }

    private void DestroyLoadingSpinnerView()
    {
        if (loadingSpinnerView != null)
        {
            Destroy(loadingSpinnerView.gameObject);
            loadingSpinnerView = null;
        }
    }

    private void OnDestroy()
    {
        destroyed = true;
        DestroyLoadingSpinnerView();
    }
}
