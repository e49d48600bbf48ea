/*
 * Shows a guild flag as two stacked images, a background and a foreground, each with its own
 * sprite and tint. Each property setter stores the value and updates its image at once. The part
 * setters load the sprite by image id and resize the image to the sprite's pixel size, and the
 * color setters parse a hex string. Init applies a whole GuildFlag and hides the object when the
 * flag is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildFlagView : MonoBehaviour
{
	public Image imageForeground;
	public Image imageBackground;

    private SMFlagForeground _flagForeground;
    private SMFlagBackground _flagBackground;

    private SMFlagColor _foregroundColor;
    private SMFlagColor _backgroundColor;
    
    public SMFlagForeground FlagForeground 
    {
        get
        {
            return _flagForeground;
        }
        set
        {
            _flagForeground = value;
            // The next line reads the sprite's rect, so this setter expects the load to return a
            // sprite.
            imageForeground.sprite = TokenAssetManager.LoadAsset<Sprite>(_flagForeground._image.Id);
            // The image takes the sprite's pixel rect as its size, so a 64x48 sprite gives a 64x48
            // sizeDelta.
            imageForeground.rectTransform.sizeDelta = new Vector2(imageForeground.sprite.rect.width, imageForeground.sprite.rect.height);
        }
    }

    public SMFlagBackground FlagBackground
    {
        get
        {
            return _flagBackground;
        }
        set
        {
            _flagBackground = value;
            imageBackground.sprite = TokenAssetManager.LoadAsset<Sprite>(_flagBackground._image.Id);
            imageBackground.rectTransform.sizeDelta = new Vector2(imageBackground.sprite.rect.width, imageBackground.sprite.rect.height);
        }
    }

    public SMFlagColor ForegroundColor
    {
        get
        {
            return _foregroundColor;
        }
        set
        {
            _foregroundColor = value;
            // A null color is still stored, but the image keeps its current tint.
            if (_foregroundColor == null)
            {
                return;
            }
            // The color arrives as a hex string and is turned into a Color by ColorUtils.
            imageForeground.color = ColorUtils.GetColorFromHexString(_foregroundColor.color);
        }
    }

    public SMFlagColor BackgroundColor
    {
        get
        {
            return _backgroundColor;
        }
        set
        {
            _backgroundColor = value;
            if (_backgroundColor == null)
            {
                return;
            }
            imageBackground.color = ColorUtils.GetColorFromHexString(_backgroundColor.color);
        }
    }

    private void Awake()
    {
        // The images are shown only if a flag part was already assigned; otherwise both stay
        // hidden until Init turns them on.
        if(FlagForeground != null || FlagBackground != null)
        {
            imageForeground.gameObject.SetActive(true);
            imageBackground.gameObject.SetActive(true);
        }
        else
        {
            imageForeground.gameObject.SetActive(false);
            imageBackground.gameObject.SetActive(false);
        }
    }

    public void Init(GuildFlag flag)
    {
        if (flag != null)
        {
            // The images are activated again here because Awake may have hidden them.
            imageForeground.gameObject.SetActive(true);
            imageBackground.gameObject.SetActive(true);
            FlagForeground = flag.Foreground;
            FlagBackground = flag.Background;
            ForegroundColor = flag.ForegroundColor;
            // Colors are applied after the sprites, and a null color leaves the image's previous
            // tint.
            BackgroundColor = flag.BackgroundColor;
            
            gameObject.SetActive(true);
        }
        else
        {
            // A null flag hides the whole view; the images and stored parts stay as they were.
            gameObject.SetActive(false);
        }
    }
}
