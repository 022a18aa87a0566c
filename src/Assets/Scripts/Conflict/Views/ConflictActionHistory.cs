/*
 * Shows a fixed pool of ten history rows in a panel that pauses the game while it is open. Init
 * must run first. It wires the click catcher, hides the panel and builds the rows that Clear and
 * ShowHistory later fill.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using NowhereProphet.Views;

namespace NowhereProphet.Conflict.Views
{
  public class ConflictActionHistory : MonoBehaviour
  {
    [SerializeField]
    private SimpleClickView clickCatcher = null;
    [SerializeField]
    private ConflictActionHistoryItem logItemPrefab = null;
    [SerializeField]
    private Transform itemHolder = null;
    [SerializeField]
    private GameObject noItemIndicator = null;

    private ConflictActionHistoryItem[] logItems;

    public void Init()
    {
      clickCatcher.onClicked += HandleOnClickCatcherClicked;
      gameObject.SetActive(false);
      logItems = new ConflictActionHistoryItem[10];
      for (int i = 0; i < logItems.Length; i++)
      {
        logItems[i] = BuildLogItem();
      }
    }

    public void Clear()
    {
      for (int i = 0; i < logItems.Length; i++)
      {
        logItems[i].SetAction(null);
      }
    }

    private ConflictActionHistoryItem BuildLogItem()
    {
      var cai = Instantiate(logItemPrefab);
      cai.transform.SetParent(itemHolder);
      cai.transform.localPosition = Vector3.zero;
      cai.transform.localScale = Vector3.one;
      return cai;
    }

    public bool IsShowing()
    {
      return gameObject.activeSelf;
    }

    public void Hide()
    {
      // Restores normal time, undoing the pause set by ShowHistory.
      Time.timeScale = 1;
      gameObject.SetActive(false);
      SoundManager.PlaySfx("UIWindowClose");
    }

    /// <summary>
    /// actions must hold at least ten entries, one per row. Null entries hide their row, and the
    /// empty-history indicator stays on only if every entry is null. Time is frozen last, after the
    /// rows are filled.
    /// </summary>
    public void ShowHistory(ConflictAction[] actions)
    {
      var showNoItemsText = true;
      gameObject.SetActive(true);
      for (int i = 0; i < logItems.Length; i++)
      {
        logItems[i].SetAction(actions[i]);
        if (showNoItemsText && actions[i] != null)
        {
          showNoItemsText = false;
        }
      }
      noItemIndicator.gameObject.SetActive(showNoItemsText);
      SoundManager.PlaySfx("UIWindowOpen");
      Time.timeScale = 0;
    }

    /// <summary>
    /// Any click on the catcher closes the panel.
    /// </summary>
    private void HandleOnClickCatcherClicked(PointerEventData obj)
    {
      Hide();
    }
  }
}
