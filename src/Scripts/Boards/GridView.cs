/*
 * Shows the 6-by-5 battle board as pooled GridItemView objects and runs the drag-to-swap gesture
 * on it. Item views are placed, dropped in, removed and made to fall by methods that keep the
 * items array and each view's own column and row in step. An ITEM_DOWN event starts a drag when
 * dragging is enabled. Update then moves the held view after the pointer every frame and swaps it
 * with whatever view sits in the cell under it. The drag ends on ITEM_UP, when the drag timer runs
 * out, or when a restricted path is finished, which RestrictDrag must set up before the press.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GridView : MonoBehaviour
{
  private const int MAX_COLUMNS = 6;
  private const int MAX_ROWS = 5;
  private const float ITEM_X = -240.0f;
  private const float ITEM_Y = 0.0f;
  private const float ITEM_Z = 0.0f;
  private const float ITEM_SPACING_X = 95.0f;
  /// <summary>
  /// Half a cell, added in Update so that flooring a position gives the nearest cell rather than
  /// the cell to its left or above.
  /// </summary>
  private const float ITEM_SPACING_X_DIV_2 = ITEM_SPACING_X / 2.0f;
  private const float ITEM_SPACING_Y = 95.0f;
  private const float ITEM_SPACING_Y_DIV_2 = ITEM_SPACING_Y / 2.0f;
  /// <summary>
  /// Depth given to the dragged view, apart from the z of 0 used by every resting item.
  /// </summary>
  private const float DRAG_ITEM_Z = -1.0f;
  /// <summary>
  /// While dragging, the view is drawn this far above its clamped position; Update subtracts it
  /// again when working out the row.
  /// </summary>
  private const float DRAG_ITEM_OFFSET = 35.0f;
  private const float ITEM_DROP_IN_HEIGHT = 70.0f;
  private const GoEaseType DROP_EASING = GoEaseType.QuadOut;
  private const GoEaseType SCALE_EASING = GoEaseType.QuadOut;

  public Transform gridItemContainer;
  public GameObject disabledPanel;
  public Camera backgroundCamera;
  public RectTransform movementFill;
  public RectTransform timerIcon;
  public RectTransform heartIcon;
  /// <summary>
  /// Used twice: as the per-row stagger for drop-in animations and as the duration of every fall
  /// tween.
  /// </summary>
  public static float DROP_DELAY = 0.15f;
  public static float TIMER_PULSE_DURATION = 0.4f;

  public BattleAudioPlayer battleAudioPlayer;

  /// <summary>
  /// Indexed [column, row]; a null entry is an empty cell.
  /// </summary>
  private GridItemView[,] items = new GridItemView[MAX_COLUMNS,MAX_ROWS];
  private GoTween timerPulseTween;
  /// <summary>
  /// Static, so every GridView shares one flag and IsDragEnabled can be read without an instance.
  /// </summary>
  private static bool dragEnabled;
  /// <summary>
  /// Seconds allowed per unrestricted drag; Start replaces this default with the admin model value.
  /// </summary>
  private float dragTime = 5.0f;
  /// <summary>
  /// While true, OnItemDown starts no drag even if dragEnabled is set.
  /// </summary>
  private bool shownDisabledPanel;

  public static bool IsDragEnabled { get { return dragEnabled; } }

  private bool dragging;
  private float dragStartTime;
  private GridItemView dragItemView;
  private bool dragRestricted;
  /// <summary>
  /// Restricted paths run from cell i to cell i+1 of restrictedColumns/restrictedRows, and this is
  /// that i.
  /// </summary>
  private int restrictedDragIndex;
  private List<int> restrictedColumns;
  private List<int> restrictedRows;
  /// <summary>
  /// Records whether any swap happened during the current drag, which EndDrag uses to pick between
  /// completing and re-enabling.
  /// </summary>
  private bool switched;

  private bool playingDragTimeOutLoop;

  /// <summary>
  /// Dragging stays off until EnableDrag is called; the four listeners added here are removed in
  /// OnDestroy.
  /// </summary>
  private void Start()
  {
    dragEnabled = false;
    dragTime = AppModel.Instance.AdminModel.dragTime;

    movementFill.gameObject.SetActive(false);
    timerIcon.gameObject.SetActive(false);

    EventManager.AddListener("GridViewEvent.ITEM_DOWN", OnItemDown);
    EventManager.AddListener("GridViewEvent.ITEM_UP", OnItemUp);
    EventManager.AddListener("BattleEvent.LOW_HEALTH", OnLowHealth);
    EventManager.AddListener("BattleEvent.GOOD_HEALTH", OnGoodHealth);
  }

  /// <summary>
  /// Passing false to SetParent keeps the view's local transform, so the localPosition set
  /// afterwards is relative to gridItemContainer. The view is not stored in items here.
  /// </summary>
  public GridItemView CreateItem(int column, int row, GridItem gridItem)
  {
    GridItemView itemView = GridItemViewPool.GetItem();
    itemView.transform.SetParent(gridItemContainer, false);
    itemView.Init(gridItem);
    itemView.SetIndexes(column, row);
    itemView.transform.localPosition = this.GetItemPositionFromGridCoords(column, row);
    return itemView;
  }

  /// <summary>
  /// Any view already in the cell is overwritten in the array. Lower rows wait longer: row 0 starts
  /// after 0.15 s, row 4 after (4 + 1) * 0.15 = 0.75 s. Returns null when not animated.
  /// </summary>
  public GoTweenFlow AddItem(int column, int row, GridItem gridItem, bool animated)
  {
    GridItemView itemView = this.CreateItem(column, row, gridItem);
    this.items[column,row] = itemView;
    if (animated)
    {
      return itemView.FallIn(ITEM_DROP_IN_HEIGHT, (row + 1) * DROP_DELAY, DROP_EASING, SCALE_EASING);
    }
    return null;
  }

  /// <summary>
  /// The cell is cleared before the animation runs, so the board reads as empty at once. Returns
  /// null for an empty cell.
  /// </summary>
  public GoTweenChain RemoveItem(int column, int row)
  {
    GridItemView itemView = this.items[column, row];
    if (itemView != null)
    {
      this.items[column, row] = null;      
      GoTweenChain destroyAnimation = itemView.GetDestroyAnimation();
      destroyAnimation.setOnCompleteHandler(OnRemoveItemDestroyAnimationComplete);
      // Carries the view to OnRemoveItemDestroyAnimationComplete, which has only the tween to go
      // on.
      destroyAnimation.customData = itemView;
      return destroyAnimation;
    }
    return null;
  }

  private void OnRemoveItemDestroyAnimationComplete(AbstractGoTween tween)
  {
    var itemView = tween.customData as GridItemView;
    // The view goes back to the pool one second after its destroy animation ends.
    CoroutineManager.Instance.ExternalStartCoroutine(this.InternalReleaseItem(itemView));
  }

  private IEnumerator InternalReleaseItem(GridItemView item)
  {
    yield return new WaitForSeconds(1.0f);
    // Views that are no longer active are not released again.
    if( item.gameObject.activeSelf )
    {
      GridItemViewPool.ReleaseItem(item);
    }
  }

  public GridItemView GetItem(int column, int row)
  {
    return this.items[column, row];
  }

  /// <summary>
  /// The cell must hold a view, or this throws.
  /// </summary>
  public void ConvertItem(int column, int row, GridItem gridItem)
  {
    this.items[column, row].Convert(gridItem);
  }

  /// <summary>
  /// The array is updated fall by fall in list order. A fall into a cell must come after the fall
  /// out of that cell, or the earlier view's entry is overwritten. All tweens start at time 0 and
  /// run together for DROP_DELAY.
  /// </summary>
  public void ProcessFalls(List<GridItemFall> falls)
  {
    GoTweenFlow flow = new GoTweenFlow();
    foreach (GridItemFall fall in falls)
    {
      GridItemView itemView = this.items[fall.Column, fall.FromRow];
      this.items[fall.Column, fall.FromRow] = null;
      this.items[fall.Column, fall.ToRow] = itemView;
      itemView.SetIndexes(fall.Column, fall.ToRow);
      GoTween fallTween = itemView.transform.localPositionTo(
        DROP_DELAY,
        this.GetItemPositionFromGridCoords(fall.Column, fall.ToRow));
      fallTween.easeType = GoEaseType.QuadOut;
      flow.insert(0, fallTween);
    }
    flow.setOnCompleteHandler(this.OnFallComplete);
    flow.play();
    // This is sent as soon as the flow starts playing, not when the tweens finish; OnFallComplete
    // only destroys the flow.
    EventManager.DispatchEvent(this, "GridViewEvent.FALL_PROCESSING_COMPLETE");
  }

  public void ShowDisabledPanel()
  {
    shownDisabledPanel = true;
    // Fades the panel to 75% opaque black over half a second.
    Go.to(disabledPanel.GetComponent<SpriteRenderer>(), 0.5f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0.75f), false));
    disabledPanel.SetActive(true);
  }

  public void HideDisabledPanel()
  {
    // The flag clears at once so drags can start, but the panel object is deactivated only after
    // the half-second fade ends.
    shownDisabledPanel = false;
    GoTween tween = Go.to(disabledPanel.GetComponent<SpriteRenderer>(), 0.5f, new GoTweenConfig().colorProp("color", Color.clear, false));
    tween.setOnCompleteHandler(this.OnDisabledPanelTweenComplete);
  }

  private void OnDisabledPanelTweenComplete(AbstractGoTween tween)
  {
    this.disabledPanel.gameObject.SetActive(false);
  }

  public void PlayItemFlashAnimation(GridItemType type, string elementId = "", int minCount = 0)
  {
    List<GridItemView> gridItems = this.GetItemByTypeAndElementId(type, elementId);
    // With the default minCount of 0, any number of matches, even none, passes.
    if (gridItems.Count >= minCount)
    {
      foreach (GridItemView gridItem in gridItems)
      {
        gridItem.StartFlashAnimation();
      }
    }
  }

  public void PlayItemFlashAnimation(string elementId = "")
  {
    PlayItemFlashAnimation(GridItemType.ELEMENT, elementId);
  }

  public void StopItemFlashAnimation(GridItemType type, string elementId = "")
  {
    List<GridItemView> gridItems = this.GetItemByTypeAndElementId(type, elementId);
    foreach (GridItemView gridItem in gridItems)
    {
      gridItem.StopFlashAnimation();
    }
  }

  public void StopItemFlashAnimation(string elementId = "")
  {
    StopItemFlashAnimation(GridItemType.ELEMENT, elementId);
  }

  public void StopAllItemFlashAnimation()
  {
    for (int i = 0; i < MAX_ROWS; ++i)
    {
      for (int j = 0; j < MAX_COLUMNS; ++j)
      {
        var itemView = this.items[j, i];
        if (itemView != null)
        {
          itemView.StopFlashAnimation();
        }
      }
    }
  }

  /// <summary>
  /// Scans row by row. ELEMENT and BOMB items match only when elementId names an element with the
  /// same Id, so an empty id matches none of them. HEAL items match whatever the id. Other types
  /// never match.
  /// </summary>
  private List<GridItemView> GetItemByTypeAndElementId(GridItemType type, string elementId = "")
  {
    SMElement element = null;
    if (!string.IsNullOrEmpty(elementId))
    { 
      element = AppModel.Instance.GetStaticModelObject<SMElement>(elementId);
    }
    List<GridItemView> gridItems = new List<GridItemView>();
    for (int i = 0; i < MAX_ROWS; ++i)
    {
      for (int j = 0; j < MAX_COLUMNS; ++j)
      {
        var itemView = items[j,i];
        if (itemView != null)
        {
          var item = itemView.item; 
          if (item._Type == type)
          {
            switch (item._Type)
            {
            case GridItemType.ELEMENT:
              if (element != null && (item as GridElementItem).Element.Id == element.Id)
              {
                gridItems.Add(itemView);
              }
              break;
            case GridItemType.HEAL:
              gridItems.Add(itemView);
              break;
            case GridItemType.BOMB:
              if (element != null && (item as GridBombItem).Element.Id == element.Id)
              {
                gridItems.Add(itemView);
              }
              break;
            }
          }
        }
      }
    }
    return gridItems;
  }

  public void DisableDrag()
  {
    dragEnabled = false;
  }

  public void EnableDrag()
  {
    // Enabling also fades out the disabled panel.
    this.HideDisabledPanel();
    dragEnabled = true;
  }

  /// <summary>
  /// The lists name the path cells in order: a restricted drag must start on the first cell and
  /// finish on the last. The lists are kept by reference, not copied.
  /// </summary>
  public void RestrictDrag(List<int> restrictedColumns, List<int> restrictedRows)
  {
    this.restrictedColumns = restrictedColumns;
    this.restrictedRows = restrictedRows;
    dragRestricted = true;
    restrictedDragIndex = 0;
  }

  public void UnrestrictDrag()
  {
    dragRestricted = false;
  }

  /// <summary>
  /// Only waits if the caller runs it as a coroutine.
  /// </summary>
  public IEnumerator DelayedEnableDrag(float delay)
  {
    yield return new WaitForSeconds(delay);
    this.EnableDrag();
  }

  /// <summary>
  /// Resets the timer fill to full, shows a timer icon that pulses to 1.2 scale back and forth
  /// without end, and hides the heart icon until EndDrag.
  /// </summary>
  public void StartDrag(GridItemView itemView)
  {
    dragging = true;
    dragStartTime = Time.time;
    dragItemView = itemView;
    dragItemView.ScaleUp();
    switched = false;

    movementFill.transform.localScale = Vector3.one;
    movementFill.gameObject.SetActive(true);
    timerIcon.gameObject.SetActive(true);

    timerPulseTween = Go.to( 
      timerIcon,
      TIMER_PULSE_DURATION,
      new GoTweenConfig()
      .scale( new Vector3(1.2f, 1.2f, 1f) )
      .setIterations( -1, GoLoopType.PingPong )
    );
    heartIcon.gameObject.SetActive(false);

    restrictedDragIndex = 0;
  }

  public void EndDrag()
  {
    // Guards against a second call, for example the timeout path followed by release.
    if( !dragging ) return;

    dragging = false;
    if (dragItemView != null)
    {
      // Snaps the view to its current cell, which may have changed through swaps during the drag.
      dragItemView.transform.localPosition = this.GetItemPositionFromGridCoords(dragItemView.column, dragItemView.row);
      dragItemView.ScaleDown();

      if( !dragRestricted )
      {
        // OnItemUp disables drag before calling here, so a drag with no swap re-enables it and the
        // player can try again.
        if (switched)
        {
          EventManager.DispatchEvent(this, "GridViewEvent.DRAG_COMPLETE");
        }
        else
        {
          this.EnableDrag();
        }
      }
      else if( dragItemView.column == restrictedColumns[restrictedColumns.Count - 1] 
        && dragItemView.row == restrictedRows[restrictedRows.Count - 1] )
      {
        EventManager.DispatchEvent(this, "GridViewEvent.DRAG_COMPLETE");
      }
      else
      {
        EventManager.DispatchEvent(this, "GridViewEvent.DRAG_FAILED");
      }

      dragItemView = null;
    }

    playingDragTimeOutLoop = false;
    AudioManager.Instance.Stop(battleAudioPlayer.sfxGridDragTimeOutLoop);

    movementFill.gameObject.SetActive(false);
    // Destroys the looping pulse tween created in StartDrag.
    timerPulseTween.destroy();
    timerIcon.transform.localScale = Vector3.one;
    timerIcon.gameObject.SetActive(false);
    heartIcon.gameObject.SetActive(true);
  }

  /// <summary>
  /// Cell (0,0) sits at (-240, 0). Columns step right and rows step down by 95, so cell (2,1) is at
  /// (-50, -95, 0).
  /// </summary>
  public Vector3 GetItemPositionFromGridCoords(int column, int row)
  {
    return new Vector3(ITEM_X + (column * ITEM_SPACING_X), ITEM_Y - (row * ITEM_SPACING_Y), ITEM_Z);
  }

  private void OnLowHealth(object source, Dictionary<string, object> data)
  {
    // Heal items flash only when at least three are on the board.
    this.PlayItemFlashAnimation(GridItemType.HEAL, string.Empty, 3);
  }

  private void OnGoodHealth(object source, Dictionary<string, object> data)
  {
    this.StopItemFlashAnimation(GridItemType.HEAL, string.Empty);
  }

  private void OnItemDown(object source, Dictionary<string, object> data)
  {
    if (dragEnabled && !shownDisabledPanel)
    {
      GridItemView itemView = source as GridItemView;
      // A restricted drag can only begin on the first path cell. Bomb items are never dragged.
      if (!dragRestricted || (itemView.column == restrictedColumns[0] && itemView.row == restrictedRows[0]))
      {
        if (itemView.item._Type != GridItemType.BOMB)
        {
          this.StartDrag(itemView);
        }
      }
    }
  }

  private void OnItemUp(object source, Dictionary<string, object> data)
  {
    if (dragging)
    {
      // Disabling first lets EndDrag decide whether to turn dragging back on.
      DisableDrag();
      EndDrag();
    }
  }

  private void OnFallComplete(AbstractGoTween tween)
  {
    tween.destroy();
  }

  private void Update()
  {
    if( dragItemView != null )
    {
      Vector3 mousePosition = this.backgroundCamera.ScreenToWorldPoint(Input.mousePosition);

      // Don't allow the item to go too far away from its initial position
      float mouseDistance = Vector2.Distance(mousePosition, dragItemView.transform.position);
      // Caps how far the view moves in one frame at one cell spacing. A pointer 190 units to the
      // right moves the view 95 units toward it.
      if( mouseDistance > ITEM_SPACING_Y )
      {
        Vector2 diff = mousePosition - dragItemView.transform.position;
        diff.Normalize();
        diff *= ITEM_SPACING_Y;
        diff += (Vector2) dragItemView.transform.position;
        dragItemView.transform.position = new Vector3(diff.x, diff.y, DRAG_ITEM_Z);
      }
      else
      {
        dragItemView.transform.position = new Vector3(mousePosition.x, mousePosition.y, DRAG_ITEM_Z);
      }

      Vector3 localPosition = dragItemView.transform.localPosition;

      // Clamp the item so that it can't leave the grid
      if( !dragRestricted )
      {
        // The bounds are the centres of the edge cells: x from -240 to 235 (column 5) and y from
        // -380 (row 4) to 0, then raised by the drag offset.
        localPosition.x = Mathf.Min(Mathf.Max(ITEM_X, localPosition.x), 235.0f);
        localPosition.y = Mathf.Max(Mathf.Min(ITEM_Y, localPosition.y), -380.0f) + DRAG_ITEM_OFFSET;
      }
      else
      {
        // Clamp the item to the restricted columns and rows
        int c0 = (restrictedColumns[restrictedDragIndex] < restrictedColumns[restrictedDragIndex+1]) 
                 ? restrictedColumns[restrictedDragIndex] : restrictedColumns[restrictedDragIndex+1];
        int c1 = (restrictedColumns[restrictedDragIndex] < restrictedColumns[restrictedDragIndex+1]) 
                 ? restrictedColumns[restrictedDragIndex+1] : restrictedColumns[restrictedDragIndex];
        int r0 = (restrictedRows[restrictedDragIndex] < restrictedRows[restrictedDragIndex+1]) 
                 ? restrictedRows[restrictedDragIndex] : restrictedRows[restrictedDragIndex+1];
        int r1 = (restrictedRows[restrictedDragIndex] < restrictedRows[restrictedDragIndex+1]) 
                 ? restrictedRows[restrictedDragIndex+1] : restrictedRows[restrictedDragIndex];
                
        // Clamps to the box between the current segment's two cells. A segment from (1,2) to (3,2)
        // allows x from -145 to 45 and fixes y at -190 + 35 = -155.
        localPosition.x = Mathf.Min( Mathf.Max(ITEM_X + (ITEM_SPACING_X * c0), localPosition.x), 
          ITEM_X + (ITEM_SPACING_X * c1) );
        localPosition.y = Mathf.Max( Mathf.Min(ITEM_Y - (ITEM_SPACING_Y * r0), localPosition.y), 
          ITEM_Y - (ITEM_SPACING_Y * r1)) + DRAG_ITEM_OFFSET;
      }

      // Save old value
      bool wasDragRestricted = dragRestricted;

      dragItemView.transform.localPosition = localPosition;
      localPosition = dragItemView.transform.localPosition;

      // Converts back to a cell by removing the drag offset and rounding to the nearest spacing.
      // With local y = -60 (row 1 plus offset), (-60 + 47.5 - 35) / 95 = -0.5 floors to -1, giving
      // row 1.
      int column = Mathf.FloorToInt((localPosition.x - ITEM_X + ITEM_SPACING_X_DIV_2) / ITEM_SPACING_X);
      int row = -Mathf.FloorToInt((localPosition.y + ITEM_SPACING_Y_DIV_2 - DRAG_ITEM_OFFSET) / ITEM_SPACING_Y);

      column = Mathf.Min(Mathf.Max(0, column), MAX_COLUMNS - 1);
      row = Mathf.Min(Mathf.Max(0, row), MAX_ROWS - 1); 

      // Entering a new cell swaps views: the occupant takes the held view's old indexes and slides
      // there, and the held view takes the new cell. The target cell must hold a view, because it
      // is dereferenced.
      if( dragItemView.column != column || dragItemView.row != row )
      {
        GridItemView otherItemView = this.items[column,row];
        otherItemView.SetIndexes(dragItemView.column, dragItemView.row);
        this.TweenItemToNewPosition(otherItemView);

        dragItemView.SetIndexes(column, row);
        this.items[column,row] = dragItemView;
        // The occupant's indexes were already changed, so this writes it into the held view's old
        // cell.
        this.items[otherItemView.column,otherItemView.row] = otherItemView;

        switched = true;

        var data = new Dictionary<string, object>();
        data.Add("fromItemView", dragItemView);
        data.Add("toItemView", otherItemView);
        EventManager.DispatchEvent(this, "GridViewEvent.SWITCH", data);

        AudioManager.Instance.PlayEffect(battleAudioPlayer.sfxGridItemSwitch);

        // Special case logic to detect when the swap is actually completing the restricted drag
        if( dragRestricted && column == restrictedColumns[restrictedDragIndex+1] 
            && row == restrictedRows[restrictedDragIndex+1] )
        {
          // Reaching the segment's end cell moves on to the next segment. On a three-cell path,
          // the index reaches 2, which is Count - 1.
          restrictedDragIndex++;
          
          if( restrictedDragIndex == restrictedColumns.Count - 1 )
          {
            // Lifting the restriction before EndDrag sends EndDrag down its unrestricted branch,
            // where switched is true, so DRAG_COMPLETE is dispatched.
            this.UnrestrictDrag();
            this.DisableDrag();
            this.EndDrag();
          }
        }
      }

      // Update the timer fill
      if( !wasDragRestricted )
      {
        // Restricted drags have no time limit, and neither does the frame in which a restriction
        // is lifted. The fill shows the time left as a fraction: with dragTime 5 and 2 s gone, its
        // x scale is 0.6.
        float dt = Time.time - dragStartTime;
        float dragDuration = Mathf.Max(0, dragTime - dt);
        movementFill.transform.localScale = new Vector3( dragDuration / dragTime, 1, 1 );

        // Starts the warning loop once per drag when 1.7 s or less remain; EndDrag stops it.
        if (!playingDragTimeOutLoop && dragDuration <= 1.7f)
        {
          playingDragTimeOutLoop = true;
          AudioManager.Instance.PlayEffect(battleAudioPlayer.sfxGridDragTimeOutLoop, true);
        }

        // If the time expires, end the drag
        if (Time.time - dragStartTime > dragTime)
        {
          // On timeout the drag ends as if released, with dragging disabled first.
          playingDragTimeOutLoop = false;
          AudioManager.Instance.PlayEffect(battleAudioPlayer.sfxGridDragTimeOut);
          this.DisableDrag();
          this.EndDrag();
        }
      }
    }
  }

  /// <summary>
  /// Moves the view along a three-point curve whose midpoint is pushed sideways. A horizontal move
  /// of 95 bends the path by 95 / 1.8 ≈ 52.8 in y. The move lasts 0.1 s at a linear rate.
  /// </summary>
  private void TweenItemToNewPosition(GridItemView itemView)
  {
    Vector3 position = itemView.transform.position;
    Vector3 destination = this.GetItemPositionFromGridCoords(itemView.column, itemView.row);
    Vector3 delta = destination - position;
    Vector3 center = new Vector3();
    if( delta.x != 0.0f )
    {
      center = new Vector3( position.x + delta.x/2.0f, position.y + delta.x/1.8f, position.z );
    }
    else if( delta.y != 0.0f )
    {
      center = new Vector3( position.x + delta.y/1.8f, position.y + delta.y/2.0f, position.z );
    }
    Vector3[] points = new Vector3[3] { position, center, destination };
    GoSpline path = new GoSpline(points);
    Go.to( 
      itemView.transform, 0.1f, 
      new GoTweenConfig().positionPath(path, false).
        setEaseType(GoEaseType.Linear));
  }

  private void OnDestroy()
  {
    EventManager.RemoveListener("BattleEvent.LOW_HEALTH", OnLowHealth);
    EventManager.RemoveListener("BattleEvent.GOOD_HEALTH", OnGoodHealth);
    EventManager.RemoveListener("GridViewEvent.ITEM_DOWN", OnItemDown);
    EventManager.RemoveListener("GridViewEvent.ITEM_UP", OnItemUp);
  }

  /// <summary>
  /// Builds a debug picture of the board: one line per row, cells joined by two spaces. Known
  /// elements print 0–4, heal items H, and empty cells x. Bombs and other types print nothing,
  /// which shifts that row.
  /// </summary>
  public override string ToString()
  {
    var s = string.Empty;
    for (var j = 0; j < MAX_ROWS; ++j)
    {
      var r = string.Empty;
      for (var i = 0; i < MAX_COLUMNS; ++i)
      {
        if (items[i, j] != null)
        {
          switch (items[i, j].item._Type)
          {
            case GridItemType.ELEMENT:
              var gei = items [i, j].item as GridElementItem;
              switch (gei.Element.Id)
              {
                case "element_earth":
                  r += "0";
                  break;
                case "element_plant":
                  r += "1";
                  break;
                case "element_volt":
                  r += "2";
                  break;
                case "element_water":
                  r += "3";
                  break;
                case "element_fire":
                  r += "4";
                  break;
              }
              break;
            case GridItemType.HEAL:
              r += "H";
              break;
          }
        }
        else
        {
          r += "x";
        }

        if(i < MAX_COLUMNS - 1)
        {
          r += "  ";
        }
      }

      s += r;
      if(j < MAX_ROWS - 1)
      {
        s += "\n";
      }
    }

    return s;
  }
}
