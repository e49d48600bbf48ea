/*
 * Declares a subclass of GuildBonusItemViewBase with no members of its own, so it behaves exactly
 * like its base.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildBonusEliteItemView : GuildBonusItemViewBase
{
}
