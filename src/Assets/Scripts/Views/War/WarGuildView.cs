/*
 * One row in the war guild standings. Init takes the row's 0-based index, the guild and its
 * participant gift. It sets the alternating background, a medal for the top three, the rank, a
 * reward currency summary, the guild name, the flag and the infamy. Clicking the row opens the
 * guild info pane.
 */
using UnityEngine;
using UnityEngine.UI;
using Pellabex.UI;

public class WarGuildView : MonoBehaviour
{
    public Image background;
    public Image positionIcon;
    public Text textPosition;
    public Image currencyIcon;
    public Text textCurrencyAmount;
    public Text textName;

    public PrefabSpawner guildFlagSpawner;

    public Text textInfamy;

    public Sprite guildEntryPanelAlt;

    public Sprite goldSprite;
    public Sprite silverSprite;
    public Sprite bronzeSprite;

    public Sprite cobaltSprite;
    public Sprite oilSprite;
    public Sprite guildTokenSprite;

    private WarfareGuild guild;
    private GuildFlagView guildFlagView;

    private Button button;

    public void Init(int index, WarfareGuild guild, SMGiftItem participantGiftItem, SMGiftItem mVPGiftItem)
    {
        this.guild = guild;
        button = GetComponent<Button>();

        // Odd indices (the 2nd, 4th and so on) get the alternate background for striping.
        if (index % 2 == 1)
        {
            background.sprite = guildEntryPanelAlt;
        }

		switch(index)
		{
		case 0:
			positionIcon.sprite = goldSprite;
			break;
		case 1:
			positionIcon.sprite = silverSprite;
			break;
		case 2:
			positionIcon.sprite = bronzeSprite;
			break;
		default:
			positionIcon.gameObject.SetActive(false);
			break;
		}

        // Index is 0-based, so index 0 shows "1.".
        textPosition.text = string.Format("{0}.", index + 1);

        if (participantGiftItem != null)
        {
			var cobalt = 0;
			var oil = 0;
			var guildToken = 0;
			var packs = participantGiftItem._contentPacks;
			// Pack quantities are summed per currency. Currencies other than these three are
			// ignored.
			foreach (var pack in packs)
			{
				switch(pack.currency)
				{
				case "Cobalt":
					cobalt += pack.currencyQuantity;
					break;
				case "Oil":
					oil += pack.currencyQuantity;
					break;
				case "GuildToken":
					guildToken += pack.currencyQuantity;
					break;
				}
			}

			// Only one currency is shown, with priority Cobalt, then Oil, then GuildToken. For
			// example, packs Oil 50, Oil 25 and GuildToken 10 show oil with 75.
			if (cobalt > 0)
			{
                currencyIcon.sprite = cobaltSprite;
				textCurrencyAmount.text = cobalt.ToString();
			}
			else if (oil > 0)
			{
				currencyIcon.sprite = oilSprite;
				textCurrencyAmount.text = oil.ToString();
			}
			else if (guildToken > 0)
			{
				currencyIcon.sprite = guildTokenSprite;
				textCurrencyAmount.text = guildToken.ToString();
			}
			else
			{
				// A gift whose packs hold none of the three currencies shows "0" with no icon. No
				// gift at all shows empty text.
				currencyIcon.enabled = false;
				textCurrencyAmount.text = "0";
			}
        }
        else
        {
            currencyIcon.enabled = false;
            textCurrencyAmount.text = string.Empty;
        }

        textName.text = guild.Name;

        // The flag is spawned once and reused if Init is called again on the same row.
        if (guildFlagView == null)
        {
            guildFlagView = guildFlagSpawner.Spawn<GuildFlagView>();
        }
        guildFlagView.Init(guild.Flag);
		textInfamy.text = guild.Infamy.ToString();
    }

    public void Disable()
    {
        ViewUtils.SetButtonInteractable(button, false, false);
    }

    public void Enable()
    {
        ViewUtils.SetButtonInteractable(button, true, false);
    }

    public void OnClick()
    {
        PaneNavigator.Instance.RequestPane(new PaneRequest("guild_info", guild.Id));
    }
}
