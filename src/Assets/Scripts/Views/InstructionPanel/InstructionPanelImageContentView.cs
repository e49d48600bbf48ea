/*
 * Content row holding one image, from a local asset or downloaded from the admin model's static
 * base URL. Either way the image takes its sprite's native size and the row's preferred height is
 * the sprite height plus 10 on each side. A download shows a spinner until the callback. The
 * destroyed flag makes a late callback do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstructionPanelImageContentView : MonoBehaviour
{
    public Image image;
    public LayoutElement layoutElement;
    private LoadingSpinnerView loadingSpinnerView;
    private const float PADDING = 10;
    private bool destroyed;

    public void InitWithAssetImage(string assetId)
    {
        image.sprite = TokenAssetManager.LoadAsset<Sprite>(assetId);
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
        // For example, a 200-pixel-high sprite gives a preferred height of 220.
        layoutElement.preferredHeight = image.sprite.rect.height + 2 * PADDING;
    }

    public void InitWithLoadedImage(string imagePath)
    {
        // The image stays hidden while loading and is shown again only on success.
        image.enabled = false;
        loadingSpinnerView = ViewUtils.InstantiateLoadingSpinner(image.transform);
        TokenAdminModel adminModel = AppModel.Instance.AdminModel;
        // The path is appended straight to the base URL, so any separator must already be in one
        // of them.
        string imageURL = string.Format("{0}{1}", adminModel.GetStaticBaseURL(), imagePath);
        Debug.Log(imageURL);
        TokenAssetManager.LoadAndSetImage(imageURL, image, OnImageLoad);
    }
    private void OnImageLoad(bool success)
    {
        // The load can finish after this object is destroyed; the flag stops the callback from
        // touching destroyed components.
        if(destroyed)
        {
            return;
        }
        if (success)
        {
            image.enabled = true;
            image.GetComponent<RectTransform>().sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
            layoutElement.preferredHeight = image.sprite.rect.height + 2 * PADDING;
        }
        // The spinner is removed on failure too; the image then stays hidden and the row height is
        // unchanged.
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

    /// <summary>
    /// Set before cleanup so a later OnImageLoad returns early.
    /// </summary>
    private void OnDestroy()
    {
        destroyed = true;
        DestroyLoadingSpinnerView();
    }
}
