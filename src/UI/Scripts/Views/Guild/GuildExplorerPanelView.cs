/*
 * Lists guild search results and keeps the search controls in step with the text in the search
 * field. Result rows are created from a prefab under guildPanelContainer and indexed by guild id,
 * so a single row can be removed later. No-results and shadow entries go into the same container
 * but are not indexed. The search button is enabled only once the query reaches MIN_SEARCH_LENGTH
 * characters, while an empty query shows the create-guild area and hides the clear-search button.
 * Start runs these update methods once so the initial state matches the field's starting text.
 */
using UnityEngine;
using UnityEngine.UI;
using Pellabex.UI;
using System.Collections.Generic;

public class GuildExplorerPanelView : MonoBehaviour
{
    private const int MIN_SEARCH_LENGTH = 2;

    [SerializeField]
    private InputField inputFieldSearch;

    [SerializeField]
    private Button searchButton;

    [SerializeField]
    private Text textSearch;

    [SerializeField]
    private Button createButton;

    [SerializeField]
    private Transform guildPanelContainer;

    [SerializeField]
    private GameObject guildEntryPrefab;

    [SerializeField]
    private GameObject guildNoResultPrefab;

    [SerializeField]
    private GameObject createGuildContainer;

    [SerializeField]
    private Button clearSearchButton;

    [SerializeField]
    private ScrollRect guildPanelScrollRect;

    [SerializeField]
    private Button facebookFindFriendsButton;

    [SerializeField]
    private GameObject shadowListItemPrefab;

    /// <summary>
    /// Maps each guild id to its row. Its count also sets the alternating row style, and
    /// Dictionary.Add throws if the same id is added twice.
    /// </summary>
    private Dictionary<string, GuildExplorerGuildListItem> guildViews = new Dictionary<string, GuildExplorerGuildListItem>();
    
    
	public string InputText
    {
        get
        {
            return inputFieldSearch.text;
        }
    }

    public bool IsSearchValid
    {
        get
        {
            // With a minimum of 2, "a" is invalid and "ab" is valid; every character counts,
            // spaces included.
            return inputFieldSearch.text.Length >= MIN_SEARCH_LENGTH;
        }
    }

    public bool IsSearchEmpty
    {
        get
        {
            return inputFieldSearch.text.Length == 0;
        }
    }

    private void Start()
    {
        UpdateSearchButton();
        UpdateInputField();
        UpdateCreateGuildState();
    }

    public void SetTextSearch(string searchText)
    {
        textSearch.text = searchText;
    }

    public void AddGuildView(string id, string name, GuildFlag flag, string members, string infamy, bool containsFacebookFriend)
    {
        GameObject guildEntryObject = GameObjectUtils.InstantiatePrefab(guildEntryPrefab, string.Format("Guild_{0}", id), guildPanelContainer);
        GuildExplorerGuildListItem guildEntryView = guildEntryObject.GetComponent<GuildExplorerGuildListItem>();
        guildEntryView.Init(id, name, flag, members, infamy, containsFacebookFriend);
        // Row style alternates with the number of indexed rows: the first row (count 0) is normal,
        // the second (count 1) is alternative, and so on.
        guildEntryView.IsAlternative = !(guildViews.Count % 2 == 0);

        guildViews.Add(id, guildEntryView);
    }

    public void RemoveGuildView(string id)
    {
        // Unknown ids are ignored.
        if(guildViews.ContainsKey(id))
        {
            Destroy(guildViews[id].gameObject);
            guildViews.Remove(id);
        }
    }

    public void ClearGuildViews()
    {
        // Every child of the container is removed, including no-results and shadow entries.
        // Emptying the index then makes the next row start the alternation at normal again.
        GameObjectExtensions.RemoveAllChildren(guildPanelContainer.gameObject);
        guildViews.Clear();
    }

    public void ShowNoResultsEntry()
    {
        GameObject noResultsEntry = GameObjectUtils.InstantiatePrefab(guildNoResultPrefab, "NoResults", guildPanelContainer);
        noResultsEntry.GetComponent<GuildNoResultsListItem>().SetText(LocalisationManager.Get("guild_explorer_no_results"));
    }

    public void Disable()
    {
        ViewUtils.SetInputFieldInteractable(inputFieldSearch, false);
        ViewUtils.SetButtonInteractable(searchButton, false);
        ViewUtils.SetButtonInteractable(createButton, false);
    }

    public void Enable()
    {
        ViewUtils.SetInputFieldInteractable(inputFieldSearch, true);
        ViewUtils.SetButtonInteractable(createButton, true);

        // Search isn't enabled outright; UpdateSearchButton applies the minimum-length rule again.
        UpdateSearchButton();
    }

    public void UpdateSearchButton()
    {
        if (IsSearchValid)
        {
            ViewUtils.SetButtonInteractable(searchButton, true);
        }
        else
        {
            ViewUtils.SetButtonInteractable(searchButton, false);
        }
    }

    public void UpdateCreateGuildState()
    {
        if (IsSearchEmpty)
        {
            createGuildContainer.gameObject.SetActive(true);
            // Each time the query is empty, the LocalisationText component on textSearch is
            // applied again.
            textSearch.GetComponent<LocalisationText>().Apply();
        }
        else
        {
            createGuildContainer.gameObject.SetActive(false);
        }
    }

    public void UpdateInputField()
    {
        if(IsSearchEmpty)
        {
            clearSearchButton.gameObject.SetActive(false);
        }
        else
        {
            clearSearchButton.gameObject.SetActive(true);
        }
    }
    
    public void ClearSearchText()
    {
        // Only the text changes here; the button, clear-search and create-area states are
        // refreshed by the Update methods, not by this one.
        inputFieldSearch.text = string.Empty;
    }

    public void ResetScrolling()
    {
        // In Unity a vertical normalized position of 1 is the top of the scroll content.
        guildPanelScrollRect.verticalNormalizedPosition = 1f;
    }

    public void AddShadowEntry()
    {
        GameObject shadowListItem = GameObjectUtils.InstantiatePrefab(shadowListItemPrefab, "shadow", guildPanelContainer);
    }
    public void HideFacebookFindFriendsButton()
    {
        facebookFindFriendsButton.gameObject.SetActive(false);
    }
}
