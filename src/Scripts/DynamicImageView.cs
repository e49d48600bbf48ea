/*
 * When the component starts, loads the sprite named by assetId into the Image on the same object.
 * It can also resize the RectTransform to the sprite's own pixel size.
 */
using UnityEngine;
using UnityEngine.UI;

public class DynamicImageView : MonoBehaviour
{
  public string assetId;
  public bool useTextureSize;

  private void Start()
  {
    Image image = GetComponent<Image>();
    if (image != null)
    {
      image.sprite = TokenAssetManager.LoadAsset<Sprite>(this.assetId);
      if (this.useTextureSize) {
        var rectTransform = image.GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
      }
    }
  }
}
