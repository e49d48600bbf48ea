/*
 * Base for pieces of war UI that WarInformationPanel drives. Init hides the object according to
 * two inspector flags, and Reset is an empty hook for subclasses.
 */
using UnityEngine;

public class WarInformationComponent : MonoBehaviour
{
    public bool _HideWhenWarIsComplete;
    public bool _HideWhenNoWar;

    /// <summary>
    /// Init only ever deactivates the object. WarInformationPanel activates it before each call, so
    /// the flags decide whether it stays visible.
    /// </summary>
    public virtual void Init(Warfare warfare, User user)
    {
        if(warfare == null)
        {
            if(_HideWhenWarIsComplete || _HideWhenNoWar)
            {
                gameObject.SetActive(false); 
                return;
            }
            return;
        }

        if (warfare.HasComplete && _HideWhenWarIsComplete)
        {
            gameObject.SetActive(false);
            return;
        }
    }

    public virtual void Reset()
    {
    }
}
