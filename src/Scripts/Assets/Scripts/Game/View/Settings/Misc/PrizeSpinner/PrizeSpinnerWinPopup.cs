/*
 * Shows the won prize's amount, type text and reward image, plays a fanfare each time it becomes
 * active, and hides itself on Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrizeSpinnerWinPopup : MonoBehaviour {
    #region Setup Variables;
    [SerializeField]
    Text prizeHeader;
    [SerializeField]
    Text prizeAmount;
    [SerializeField]
    Image prizeImage;
    [SerializeField]
    Button closeButton;
    #endregion
    #region Public Methods
    public void Initialise(Prize prize, SMAdReward reward)
    {
        prizeAmount.text = prize.prizeAmountWon.ToString();
        prizeHeader.text = prize.prizeTypeTranslation;
        prizeImage.sprite = TokenAssetManager.LoadAsset<Sprite>(reward._image.Id);
        // The close button component is re-enabled here because Close disables it.
        closeButton.enabled = true;
    }
    #endregion
    #region Unity Methods
    public void OnEnable()
    {
        // Runs on each activation, so the fanfare plays every time PrizeSpinner shows the popup.
        AudioManager.Instance.PlayEffect("sfx_victory_fanfare", false);
    }
    #endregion
    #region Public Methods
    public void Close()
    {
		closeButton.enabled = false;
        gameObject.SetActive(false);
    }
    #endregion
}
