/*
 * Builds a grid of panels for the events the player has completed, and lets the player reorder
 * that grid. Start subscribes to disconnection and gathers qualifying events from EventManager's
 * offline, current and completed lists into pooled panels. It then creates one filter panel per
 * sort title and applies the current sort. Sorting reorders m_EventPanel and then moves each
 * panel's transform to the end, so the grid follows the list. Panels without an icon request one
 * through LazyLoadingManager, and OnAssetLoaded matches the result back by event ID. A lost
 * connection reported by a panel logs an error and returns to the main menu.
 */
using RenneVan;
using DaltaZo;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Window that displays all events the user has completed.
/// </summary>
public class AchievementWindow : Window
{
    //Title
    [SerializeField] private TextMeshProUGUI m_TitleTxt;
    [SerializeField] private TextMeshProUGUI m_FilterTitleTxt;
    [SerializeField] private GameObject m_FilterBackgroundButton;
    [SerializeField] private Animator m_FilterAnimator;
    /// <summary>
    /// OnClickOpenFilter fires this trigger when the filter is closed and about to open.
    /// </summary>
    [AnimatorParameter("m_FilterAnimator")] public string m_FilterInTrigger;
    /// <summary>
    /// OnClickOpenFilter fires this trigger when the filter is open and about to close.
    /// </summary>
    [AnimatorParameter("m_FilterAnimator")] public string m_FilterOutTrigger;


    //EventList
    [Header("Event List")]
    [SerializeField] private GridLayoutGroup m_Grid;                        //Grid containing all event panel.
    [SerializeField] private GameObject m_EventPanelPrefab;                 //Prefab used to instantiate event panel.
    [SerializeField] private GameObject m_FilterPanelPrefab;                //Prefab used to instantiate filter panel.
    [SerializeField] private GameObject m_FilterPanelGO;                    //GameObject Container of filter
    /// <summary>
    /// The first four values serve as indexes into m_FilterTitle and as filter panel indexes, so
    /// their order must match that array. Default has no title, and OnClickSelectFilter rejects it.
    /// </summary>
    public enum SortBy
    {
        Rank,
        DateAsc,
        DateDesc,
        Alphabeticaly,
        Default
    }
    private bool m_FilterOpened = false;
    public List<AchievementPanel> m_EventPanel = new List<AchievementPanel>(); // event panel instantiated
    /// <summary>
    /// Nothing assigns this before Start, so it holds the enum default Rank (0) and the first sort
    /// is by rank.
    /// </summary>
    private SortBy m_CurrentSort;
    private LocID[] m_FilterTitle = { LocID.id_Leaderboard_FilterRank, 
                                      LocID.id_Leaderboard_FilterDateAsc,
                                      LocID.id_Leaderboard_FilterDateDesc,
                                      LocID.id_Leaderboard_FilterAlphabetically } ;
    ////////////////////////////////
    //MonoBehaviour

    protected override void Awake()
    {
        base.Awake();

        //Text
        m_TitleTxt.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Event_Title);
    }

    /// <summary>
    /// Panels must exist before Sort runs, since Sort only reorders the list and sibling order of
    /// whatever is already in m_EventPanel.
    /// </summary>
    private void Start()
    {
        //Register callback
        ApplicationManager.Instance.m_DisconnectionCallback += OnDisconnect;

        //get event list
        GetEventList();

        //create filter panel
        CreateFilters();

        //Sort
        Sort(m_CurrentSort);
    }

    protected override void Update()
    {
        base.Update();
    }

    private void OnDestroy()
    {
        //Unregister callback
        if (ApplicationManager.Exists())
            ApplicationManager.Instance.m_DisconnectionCallback -= OnDisconnect;
    }

    private void CreateFilters()
    {
        // The loop index is passed to each filter panel and later comes back as the SortBy value;
        // for example, index 2 means DateDesc.
        for (int i = 0; i < m_FilterTitle.Length; ++i)
        {
            GameObject filter = Instantiate(m_FilterPanelPrefab);
            RectTransform filterRect = filter.GetComponent<RectTransform>();
            FilterPanel panel = filter.GetComponent<FilterPanel>();

            // After reparenting, local scale, rotation and position are reset so the instance sits
            // at the container's origin with no leftover transform.
            filterRect.SetParent(m_FilterPanelGO.transform);
            filterRect.localScale = Vector3.one;
            filterRect.localRotation = Quaternion.identity;
            filterRect.localPosition = Vector3.zero;

            panel.Setup(this, i, Singleton<LocalizationManager>.Instance.GetString(m_FilterTitle[i]));


        }
    }

    /////////////////////////////////////////7
    //EventList

    private void InvertPanel(int index1, int index2)
    {
        if (m_EventPanel.Count > index1 && m_EventPanel.Count > index2)
        {
            // Swaps two list entries by inserting and then removing. For example, [A,B,C] with 0
            // and 2 becomes [A,B,A,C], then [A,B,A], then [C,A,B,A], then [C,B,A]. Out-of-range
            // indexes leave the list unchanged, and sibling order is not touched.
            AchievementPanel panel = m_EventPanel[index1];
            AchievementPanel panel2 = m_EventPanel[index2];

            m_EventPanel.Insert(index2, panel);
            m_EventPanel.RemoveAt(index2 + 1);
            m_EventPanel.Insert(index1, panel2);
            m_EventPanel.RemoveAt(index1 + 1);
        }
    }


    /////////////////////////////////////////
    //Sorting

    private void Sort(SortBy sort)
    {
        m_CurrentSort = sort;
        // List.Sort is not stable, so panels with equal keys may end up in any relative order.
        m_EventPanel.Sort(delegate (AchievementPanel panel1, AchievementPanel panel2)
        {
            switch (sort)
            {
                case SortBy.Alphabeticaly:
                    return panel1.m_Event.m_EventTitle.CompareTo(panel2.m_Event.m_EventTitle);
                case SortBy.DateAsc:
                    return panel1.m_Event.m_StartTime.CompareTo(panel2.m_Event.m_StartTime);
                case SortBy.DateDesc:
                    // The operands are swapped to reverse the ascending comparison, which puts the
                    // latest start time first.
                    return panel2.m_Event.m_StartTime.CompareTo(panel1.m_Event.m_StartTime);
                case SortBy.Rank:
                    // Ranks are looked up on every comparison and sorted ascending, so the lower
                    // rank value comes first.
                    var panel1Rank = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.GetRank(panel1.m_Event.m_ID);
                    var panel2Rank = Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.GetRank(panel2.m_Event.m_ID);
                    return panel1Rank.CompareTo(panel2Rank);
                // Default treats all panels as equal, which leaves the order unspecified.
                default:
                    return 0;
            }
        });

        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        for (int i = 0; i < m_EventPanel.Count; ++i)
        {
            // Moving each panel to the end in list order makes the grid's child order equal the
            // list; list [C,A,B] places C, then A, then B last.
            m_EventPanel[i].transform.SetAsLastSibling();
        }

        // This indexes m_FilterTitle by the sort value, so m_CurrentSort must be one of the first
        // four values.
        m_FilterTitleTxt.text = string.Format(Singleton<LocalizationManager>.Instance.GetString(LocID.id_Leaderboard_FilterTitle), Singleton<LocalizationManager>.Instance.GetString(m_FilterTitle[(int)m_CurrentSort]));
    }

    /////////////////////////////////////////7
    //EventList

    private void GetEventList()
    {
        // Lists are scanned in the order offline, current, completed. Nothing removes duplicates,
        // so an event present in two lists gets two panels.
        for (int i = 0; i < Singleton<EventManager>.Instance.m_OfflineEvents.Count; ++i)
            AddEventToList(Singleton<EventManager>.Instance.m_OfflineEvents[i]);

        for (int i = 0; i < Singleton<EventManager>.Instance.m_Events.Count; ++i)
            AddEventToList(Singleton<EventManager>.Instance.m_Events[i]);

        for (int i = 0; i < Singleton<EventManager>.Instance.m_CompletedEvents.Count; ++i)
            AddEventToList(Singleton<EventManager>.Instance.m_CompletedEvents[i]);
    }

    private void AddEventToList(EventManager.Event i_Event)
    {
        // A panel is made only for events that are not flagged to show offline, not ignored, and
        // completed by the player.
        if (!i_Event.m_ShowOffline && !i_Event.m_Ignore && Singleton<PlayerDataManager>.Instance.m_MyPlayerInfos.HasUserCompletedEvent(i_Event.m_ID))
        {
            GameObject eventGO = PoolManager.Instance.GetObjectForType(m_EventPanelPrefab.name, false);
            RectTransform eventRect = eventGO.GetComponent<RectTransform>();
            AchievementPanel panel = eventGO.GetComponent<AchievementPanel>();

            eventRect.SetParent(m_Grid.transform);
            eventRect.localScale = Vector3.one;
            eventRect.localRotation = Quaternion.identity;
            eventRect.localPosition = Vector3.zero;

            panel.SetupPanel(i_Event);
            // A lost connection reported by any panel sends this window back to the main menu.
            panel.m_LostInternetCallback += OnLostInternetConnection;

            m_EventPanel.Add(panel);

            // The icon is fetched asynchronously, and the panel shows no icon until OnAssetLoaded
            // runs.
            if (i_Event.m_EventIcon == null)
                LazyLoadingManager.Instance.LoadAsset(panel.m_EventIconParent, i_Event.m_ID, OnAssetLoaded);
        }
    }

    private void OnAssetLoaded(string i_AssetId, Texture2D i_Texture)
    {
        // A null texture is ignored. Every panel whose event ID matches gets the texture stored on
        // its event and its icon refreshed.
        if (i_Texture != null)
        {
            for (int i = 0; i < m_EventPanel.Count; ++i)
            {
                if (m_EventPanel[i].m_Event.m_ID == i_AssetId)
                {
                    m_EventPanel[i].m_Event.m_EventIcon = i_Texture;
                    m_EventPanel[i].UpdateEventIcon();
                }
            }
        }
    }

    ////////////////////////////////////////////////////////7
    /// Connexion
    private void OnLostInternetConnection()
    {
        // Unlike OnDisconnect, this also leaves the window through OnClickBack.
        ServerManager.Instance.LogNoConnectionError("Internet Connection", Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_NoInternet));
        OnClickBack();
    }

    private void OnDisconnect()
    {
        ServerManager.Instance.LogNoConnectionError("Internet Connection", Singleton<LocalizationManager>.Instance.GetString(LocID.id_Error_NoInternet));
    }

    ////////////////////////////////////////////////////////
    /// Filter

    private void OnClickOpenFilter()
    {
        // Without an animator, the open state and the background button still toggle.
        if (m_FilterAnimator != null)
        {
            if (m_FilterOpened)
            {
                m_FilterAnimator.SetTrigger(m_FilterOutTrigger);
            }
            else
            {  
                m_FilterAnimator.SetTrigger(m_FilterInTrigger);
            }
        }
        m_FilterOpened = !m_FilterOpened;
        m_FilterBackgroundButton.SetActive(m_FilterOpened);
    }

    public void OnClickSelectFilter(int index)
    {
        // Only 0 to 3 are accepted, the values that have a filter title.
        if (index >= 0 && index < (int)SortBy.Default)
            Sort((SortBy)index);
    }

    /////////////////////////////////////////7
    //Windows

    private void OnClickBack()
    {
        // This acts only when no MainMenuWindow exists yet; otherwise nothing happens and this
        // window stays open. RestoreButtons requires the added window to be a MainMenuWindow.
        if (WindowManager.Instance.GetWindow(WindowID.ID.MainMenuWindow) == null)
        {
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MainMenuWindow);
            (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MainMenuWindow) as MainMenuWindow).RestoreButtons();
            base.Close(false);
        }
    }

    public override bool OnBackButton()
    {
        OnClickBack();
        // The back press is reported as handled in every case, even when OnClickBack does nothing.
        return true;
    }


}
