/*
 * Shows a pop-up where the player builds a guild flag from a foreground shape, a background shape
 * and two colors taken from one shared color list. Either Init overload loads the three
 * static-model lists and sets the four starting indices, then InitUI paints the pickers and sets
 * up the child GuildFlagView preview. Each prev/next handler wraps its index, repaints the picker
 * it affects and copies all four current parts into the preview. Accept dispatches the chosen flag
 * and close dispatches a close event, and both disable the buttons before destroying the pop-up.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GuildFlagPopUpView : MonoBehaviour
{
	[SerializeField] private Button				closeButton;
	[SerializeField] private Button				acceptButton;
	
	[SerializeField] private Image				imageForeground;
	[SerializeField] private Image				imageBackground;
	[SerializeField] private Image				imageForegroundColor;
	[SerializeField] private Image				imageBackgroundColor;
	
	[SerializeField] private Button				prevForegroundButton;
	[SerializeField] private Button				nextForegroundButton;
	[SerializeField] private Button				prevBackgroundButton;
	[SerializeField] private Button				nextBackgroundButton;
	[SerializeField] private Button				prevForegroundColorButton;
	[SerializeField] private Button				nextForegroundColorButton;
	[SerializeField] private Button				prevBackgroundColorButton;
	[SerializeField] private Button				nextBackgroundColorButton;

	/// <summary>
	/// Preview found among the children in InitUI; UpdateFlag writes to it, so the click handlers
	/// need InitUI to have run first.
	/// </summary>
	private GuildFlagView						flag;
	
	/// <summary>
	/// Lists copied from the static model; the four indices below point into them, and both color
	/// indices share flagColors.
	/// </summary>
	private List<SMFlagForeground>				flagForegrounds;
	private List<SMFlagBackground>				flagBackgrounds;
	private List<SMFlagColor>					flagColors;
	
	private int foregroundIndex;
	private int backgroundIndex;
	private int foregroundColorIndex;
	private int backgroundColorIndex;

	/// <summary>
	/// Starts from a random flag: each index is Random.value scaled by its list's count and
	/// floored.
	/// </summary>
	public void Init()
	{
		InitStaticModel();
		
		foregroundIndex = 			Mathf.FloorToInt(Random.value * (float)flagForegrounds.Count);
		backgroundIndex = 			Mathf.FloorToInt(Random.value * (float)flagBackgrounds.Count);
		foregroundColorIndex = 		Mathf.FloorToInt(Random.value * (float)flagColors.Count);
		backgroundColorIndex = 		Mathf.FloorToInt(Random.value * (float)flagColors.Count);

		InitUI();
	}

	/// <summary>
	/// Starts from an existing flag by looking up each of its parts in the freshly loaded lists.
	/// </summary>
	public void Init(GuildFlag guildFlag)
	{
		InitStaticModel();
		
		foregroundIndex = 			flagForegrounds.IndexOf(guildFlag.Foreground);
		backgroundIndex =			flagBackgrounds.IndexOf(guildFlag.Background);
		foregroundColorIndex = 		flagColors.IndexOf(guildFlag.ForegroundColor);
		backgroundColorIndex = 		flagColors.IndexOf(guildFlag.BackgroundColor);
		
		InitUI();
	}
	
	/// <summary>
	/// Must run before any index is set or read, because every index refers to these lists.
	/// </summary>
	private void InitStaticModel()
	{
		var appModel = 				AppModel.Instance;

		flagForegrounds = 			appModel.GetStaticModel<SMFlagForeground>().Values.ToList();
		flagBackgrounds = 			appModel.GetStaticModel<SMFlagBackground>().Values.ToList();
		flagColors = 				appModel.GetStaticModel<SMFlagColor>().Values.ToList();
	}

	/// <summary>
	/// Paints the picker images from the current indices, then gives the preview a new GuildFlag
	/// built from the same four parts.
	/// </summary>
	private void InitUI()
	{
		UpdateForeground();
		UpdateBackground();
		UpdateForegroundColor();
		UpdateBackgroundColor();
		
		flag = 						gameObject.GetComponentInChildren<GuildFlagView>(true);
		flag.Init(new GuildFlag(flagForegrounds[foregroundIndex], flagBackgrounds[backgroundIndex],
		                        flagColors[foregroundColorIndex], flagColors[backgroundColorIndex]));
	}
	
	/// <summary>
	/// Turns off every button so that no more clicks arrive while the pop-up closes or accepts.
	/// </summary>
	private void Disable()
	{
		ViewUtils.SetButtonInteractable(closeButton, false);
		ViewUtils.SetButtonInteractable(acceptButton, false);
		
		ViewUtils.SetButtonInteractable(prevForegroundButton, false);
		ViewUtils.SetButtonInteractable(nextForegroundButton, false);
		
		ViewUtils.SetButtonInteractable(prevBackgroundButton, false);
		ViewUtils.SetButtonInteractable(nextBackgroundButton, false);
		
		ViewUtils.SetButtonInteractable(prevForegroundColorButton, false);
		ViewUtils.SetButtonInteractable(nextForegroundColorButton, false);
		
		ViewUtils.SetButtonInteractable(prevBackgroundColorButton, false);
		ViewUtils.SetButtonInteractable(nextBackgroundColorButton, false);
	}
	
	private void Enable()
	{
		ViewUtils.SetButtonInteractable(closeButton, true);
		ViewUtils.SetButtonInteractable(acceptButton, true);
		
		ViewUtils.SetButtonInteractable(prevForegroundButton, true);
		ViewUtils.SetButtonInteractable(nextForegroundButton, true);
		
		ViewUtils.SetButtonInteractable(prevBackgroundButton, true);
		ViewUtils.SetButtonInteractable(nextBackgroundButton, true);
		
		ViewUtils.SetButtonInteractable(prevForegroundColorButton, true);
		ViewUtils.SetButtonInteractable(nextForegroundColorButton, true);
		
		ViewUtils.SetButtonInteractable(prevBackgroundColorButton, true);
		ViewUtils.SetButtonInteractable(nextBackgroundColorButton, true);
	}
	
	/// <summary>
	/// Scales the sprite so its longer side is 100 units and keeps its aspect ratio. For a 200x50
	/// sprite the width wins, giving 100x25. A 64x64 sprite takes the else branch, giving 100x100.
	/// </summary>
	private void UpdateForeground()
	{
		var FlagForeground = 		flagForegrounds[foregroundIndex];
		
		var sprite = 				TokenAssetManager.LoadAsset<Sprite>(FlagForeground._image.Id);
		var spriteSize = 			new Vector2();
		
		if (sprite.rect.width > sprite.rect.height)
		{
			spriteSize.x = 			100;
			spriteSize.y = 			100f * (sprite.rect.height / sprite.rect.width);
		}
		
		else
		{
			spriteSize.x = 			100f * (sprite.rect.width / sprite.rect.height);
			spriteSize.y = 			100;
		}
		
		imageForeground.sprite = 	sprite;
		imageForeground.rectTransform.sizeDelta = spriteSize;
	
		// The shape is tinted with the foreground color, which is why the foreground color
		// handlers also call this method.
		imageForeground.color =		ColorUtils.GetColorFromHexString(flagColors[foregroundColorIndex].color);
	}
	
	/// <summary>
	/// Same sizing rule as UpdateForeground, applied to the background sprite and tinted with the
	/// background color.
	/// </summary>
	private void UpdateBackground()
	{
		var flagBackground = 		flagBackgrounds[backgroundIndex];
		
		var sprite = 				TokenAssetManager.LoadAsset<Sprite>(flagBackground._image.Id);
		var spriteSize = 			new Vector2();
		
		if (sprite.rect.width > sprite.rect.height)
		{
			spriteSize.x = 			100;
			spriteSize.y = 			100f * (sprite.rect.height / sprite.rect.width);
		}
		
		else
		{
			spriteSize.x = 			100f * (sprite.rect.width / sprite.rect.height);
			spriteSize.y = 			100;
		}
		
		imageBackground.sprite = 	sprite;
		imageBackground.rectTransform.sizeDelta = spriteSize;
		
		imageBackground.color =		ColorUtils.GetColorFromHexString(flagColors[backgroundColorIndex].color);
	}
	
	/// <summary>
	/// Only repaints the color swatch; the tinted shape is repainted by UpdateForeground.
	/// </summary>
	private void UpdateForegroundColor()
	{
		imageForegroundColor.color = ColorUtils.GetColorFromHexString(flagColors[foregroundColorIndex].color);
	}
	
	private void UpdateBackgroundColor()
	{
		imageBackgroundColor.color = ColorUtils.GetColorFromHexString(flagColors[backgroundColorIndex].color);
	}

	/// <summary>
	/// Sets each part as a property on the preview instead of calling Init again.
	/// </summary>
	private void UpdateFlag()
	{
		flag.FlagForeground = 		flagForegrounds[foregroundIndex];
		flag.FlagBackground = 		flagBackgrounds[backgroundIndex];
		flag.ForegroundColor = 		flagColors[foregroundColorIndex];
		flag.BackgroundColor = 		flagColors[backgroundColorIndex];
	}
	
	/// <summary>
	/// Destroys the pop-up straight after dispatching, so listeners get no accepted flag from this
	/// path.
	/// </summary>
	private void Close()
	{
		Disable();
		
		EventManager.DispatchEvent(this, "GuildEvent.FLAG_POP_UP_CLOSE", null);
		Destroy(gameObject);
	}
	
	public void OnPointerDown()
	{
		Close();
	}
	
	public void OnCloseButtonClick()
	{
		Close();
	}
	
	/// <summary>
	/// Builds the flag from the current indices and sends it under the "flag" key before the pop-up
	/// is destroyed.
	/// </summary>
	public void OnAcceptButtonClick()
	{
		Disable();
		
		var flag = 					new GuildFlag(flagForegrounds[foregroundIndex], flagBackgrounds[backgroundIndex],
		                                  flagColors[foregroundColorIndex], flagColors[backgroundColorIndex]);
		
		var param = 				new Dictionary<string, object>()
		{{"flag", flag}};
		
		EventManager.DispatchEvent(this, "GuildEvent.FLAG_POP_UP_ACCEPT", param);
		Destroy(gameObject);
	}
	
	public void OnPrevForegroundButtonClick()
	{
		// Steps back with wraparound: with 5 foregrounds, index 0 goes to 4.
		foregroundIndex = 			(foregroundIndex == 0 ? flagForegrounds.Count - 1 : foregroundIndex - 1);
		
		UpdateForeground();
		UpdateFlag();
	}
	
	public void OnNextForegroundButtonClick()
	{
		// Steps forward with wraparound: with 5 foregrounds, index 4 gives (4 + 1) % 5 = 0.
		foregroundIndex = 			(foregroundIndex + 1) % flagForegrounds.Count;

		UpdateForeground();
		UpdateFlag();
	}

	public void OnPrevBackgroundButtonClick()
	{
		backgroundIndex = 			(backgroundIndex == 0 ? flagBackgrounds.Count - 1 : backgroundIndex - 1);
		
		UpdateBackground();
		UpdateFlag();
	}
	
	public void OnNextBackgroundButtonClick()
	{
		backgroundIndex =	 		(backgroundIndex + 1) % flagBackgrounds.Count;
		
		UpdateBackground();
		UpdateFlag();
	}

	public void OnPrevForegroundColorButtonClick()
	{
		// Repaints both the tinted foreground shape and the swatch, since both use this color.
		foregroundColorIndex = 		(foregroundColorIndex == 0 ? flagColors.Count - 1 : foregroundColorIndex - 1);
		
		UpdateForeground();
		UpdateForegroundColor();
		UpdateFlag();
	}
	
	public void OnNextForegroundColorButtonClick()
	{
		foregroundColorIndex = 		(foregroundColorIndex + 1) % flagColors.Count;
		
		UpdateForeground();
		UpdateForegroundColor();
		UpdateFlag();
	}
	
	public void OnPrevBackgroundColorButtonClick()
	{
		// Repaints both the tinted background shape and the swatch, since both use this color.
		backgroundColorIndex = 		(backgroundColorIndex == 0 ? flagColors.Count - 1 : backgroundColorIndex - 1);
		
		UpdateBackground();
		UpdateBackgroundColor();
		UpdateFlag();
	}
	
	public void OnNextBackgroundColorButtonClick()
	{
		backgroundColorIndex = 		(backgroundColorIndex + 1) % flagColors.Count;
		
		UpdateBackground();
		UpdateBackgroundColor();
		UpdateFlag();
	}
}
