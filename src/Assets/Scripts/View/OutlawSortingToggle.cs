/*
 * Tags a toggle in the sorting popup with the sorting option it selects, which
 * OutlawSortingPopUpView reads.
 */
using UnityEngine;

public class OutlawSortingToggle : MonoBehaviour
{
    public OutlawSortingOption sortingOption;
}
