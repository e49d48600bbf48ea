/*
 * Loads a sprite by asset id and sizes the image's RectTransform to the sprite's pixel width and
 * height.
 */
using UnityEngine;

public class ElementIconView : MonoBehaviour {
  public UnityEngine.UI.Image image;

  //Public methods
  public void Init(string assetId) {
    this.image.sprite = TokenAssetManager.LoadAsset<Sprite>(assetId);
    this.image.GetComponent<RectTransform>().sizeDelta = new Vector2(this.image.sprite.rect.width, this.image.sprite.rect.height);
  }
}
