/*
 * Holds the widgets of the evolution screen and exposes small setters that other code calls to
 * fill and lock them. Cards for the required outlaws come from a prefab and are placed in fixed
 * slots by index. They are kept in a list so DisableOutlaws and EnableOutlaws can act on all of
 * them at once. Escape acts as the device back button, but only while the back button is
 * interactable and the user bar is not disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EvolutionView : MonoBehaviour
{
  /// <summary>
  /// Slot x positions by index: centre first, then alternating outward left and right. An index of
  /// 5 or more is out of range and throws.
  /// </summary>
  private static readonly float[] REQUIRED_OUTLAW_POSITION_X = new float[] {-4.0f, -110.0f, 109.0f, -218.0f, 219.0f};
  private static readonly Vector3 REQUIRED_OUTLAW_SCALE = new Vector3(1.1f, 1.1f, 1.0f);
  private const float REQUIRED_OUTLAW_POSITION_Y = 115.0f;

  public Transform outlawCardContainer;
  public OutlawCardView evolveFromOutlawCardView;
  public OutlawCardView evolveToOutlawCardView;
  public Text textData0;
  public Text maxXPLabel;
  public Text maxLevelLabel;
  public Text maxXPValue;
  public Text maxLevelValue;
  public Button backButton;
  public Button evolveButton;
  public Text textEvolve;

  private List<OutlawCardView> outlawCardViews = new List<OutlawCardView>();

  private void Start()
  {
    this.textEvolve.text = LocalisationManager.Get("evolve_button_label");
  }

  public OutlawCardView AddRequiredOutlawCardView(int index, SMOutlaw sMOutlaw, bool isReady, bool isInSquad, bool isLeader)
  {
    SMElement sMElement = sMOutlaw._element;
    // Each card object is named after the outlaw Id, under outlawCardContainer.
    GameObject gameObject = GameObjectUtils.InstantiatePrefab("Evolution/EvolutionOutlawCard", string.Format("EvolutionOutlawCard_{0}", sMOutlaw.Id), this.outlawCardContainer);
    OutlawCardView component = gameObject.GetComponent<OutlawCardView>();
    component.Init(sMOutlaw._image.Id, sMElement._minicardBackgroundImage.Id, sMElement._minicardForegroundImage.Id, sMOutlaw.portraitZoom, sMOutlaw.portraitReg);
    component.rectTransform.anchoredPosition = new Vector3(REQUIRED_OUTLAW_POSITION_X[index], REQUIRED_OUTLAW_POSITION_Y, 0.0f);
    component.rectTransform.localScale = REQUIRED_OUTLAW_SCALE;
    // Cards for outlaws that are not ready are shown disabled. Outlaws in the squad get an in-use
    // icon, which also shows whether the outlaw is leader.
    if (!isReady)
    {
      component.ShowDisabled();
    }
    if (isInSquad)
    {
      component.ShowInUseIcon(isLeader);
    }
    // Only cards added here take part in DisableOutlaws and EnableOutlaws.
    this.outlawCardViews.Add(component);
    return component;
  }

  public void SetTextData0(string dataText0)
  {
    this.textData0.text = dataText0;
  }

  public void SetMaxXPLabel(string label, string value)
  {
    this.maxXPLabel.text = label;
    this.maxXPValue.text = value;
  }

  public void SetMaxLevelLabel(string label, string value)
  {
    this.maxLevelLabel.text = label;
    this.maxLevelValue.text = value;
  }

  public void DisableBackButton()
  {
    ViewUtils.SetButtonInteractable(this.backButton, false);
  }

  public void EnableBackButton()
  {
    ViewUtils.SetButtonInteractable(this.backButton, true);
  }

  public void DisableEvolveButton()
  {
    ViewUtils.SetButtonInteractable(this.evolveButton, false);
  }

  public void EnableEvolveButton()
  {
    ViewUtils.SetButtonInteractable(this.evolveButton, true);
  }

  public void DisableOutlaws()
  {
    foreach (OutlawCardView outlawCardView in this.outlawCardViews)
    {
      outlawCardView.Disable();
    }
  }

  public void EnableOutlaws()
  {
    foreach (OutlawCardView outlawCardView in this.outlawCardViews)
    {
      outlawCardView.Enable();
    }
  }

  public void GlowBackButton()
  {
    ViewUtils.SetButtonGlow(this.backButton, true);
  }

  public void DeGlowBackButton()
  {
    ViewUtils.SetButtonGlow(this.backButton, false);
  }

  public void ShowEvolutionEffect()
  {
    GameObject gameObject = GameObjectUtils.InstantiatePrefab("Evolution/EvolutionEffect", "EvolutionEffect");
    // The effect is placed at the world position of the target card.
    gameObject.transform.position = this.evolveToOutlawCardView.transform.position;
  }

  private void Update()
  {
    if (Input.GetKeyDown(KeyCode.Escape) && this.backButton.interactable && !UserBarView.Instance.Disabled)
    {
      NativeOSUtils.TryDispatchDeviceBackButtonClick();
    }
  }
}
