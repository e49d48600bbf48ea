/*
 * Fills one row of an outlaw evolution tree: a result card labelled "source name - result name",
 * plus material cards put into the container's existing child slots in call order. Each card
 * carries its SMOutlaw as custom data and sends "AppEvent.OUTLAW_CARD_HOLD" on hold. A material
 * shown with a nonzero user count also gets a count badge in its slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class OutlawEvolutionTreeListItem : MonoBehaviour
{
    [SerializeField]
    private Transform outlawMaterialContainer;

    [SerializeField]
    private OutlawCardView resultOutlawCardView;

    [SerializeField]
    private Text labelText;
 
    /// <summary>
    /// Index of the next free slot; GetChild throws once calls outnumber the container's children.
    /// </summary>
    private int materialOutlawCount;


    public void SetResultOutlaw(SMOutlaw sMOutlaw, SMOutlaw sourceOutlaw)
    {
        var element = sMOutlaw._element;

        resultOutlawCardView.Init( 
            sMOutlaw._image.Id,
            element._minicardBackgroundImage.Id, 
            element._minicardForegroundImage.Id, 
            sMOutlaw.portraitZoom, 
            sMOutlaw.portraitReg
        );

        resultOutlawCardView.SetCustomData(sMOutlaw);
        resultOutlawCardView.holdEvent = "AppEvent.OUTLAW_CARD_HOLD";

        // Both names are localised from their name keys and joined as "source - result".
        labelText.text = string.Format("{0} - {1}", LocalisationManager.Get(sourceOutlaw._nameKey.Id), LocalisationManager.Get(sMOutlaw._nameKey.Id));
        
    }

    public void AddMaterialOutlaw(SMOutlaw sMOutlaw, int userCount)
    {
        GameObject outlawMaterialContainerGO = outlawMaterialContainer.GetChild(materialOutlawCount).gameObject;

        OutlawCardView view = ViewUtils.InstantiateSharedOutlawCard (
            sMOutlaw,
            outlawMaterialContainerGO.transform
        );

        view.SetCustomData(sMOutlaw);
        view.holdEvent = "AppEvent.OUTLAW_CARD_HOLD";

        materialOutlawCount ++;

        // No badge for a zero count; otherwise a rooster prefab shows the count in the same slot.
        if (userCount == 0)
        {
            return;
        }

        RoosterView roosterView = GameObjectUtils.InstantiatePrefab<RoosterView> (
            "Shared/SharedRooster",
            "Rooster",
            outlawMaterialContainerGO.transform);

        roosterView.SetCount (userCount);
    }
}
