/*
 * Member bonus row that uses the base totaliser behaviour unchanged.
 */
using UnityEngine;

public class GuildBonusMemberItemView : GuildBonusItemViewBase 
{
}
