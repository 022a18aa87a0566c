/*
 * Draws an arrow from a start point to a target point: a line stretched and rotated between them,
 * with a pointer sprite at the tip. SetStartPos collapses the arrow to zero length at the start
 * and SetTargetPos moves the tip, and both recompute the layout. Show picks the color for the side
 * and makes the arrow visible. HideConfirmed fades it out over hideDuration, while HideCanceled
 * hides it at once. Only one fade runs at a time, tracked in hideCoroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace NowhereProphet.Conflict.Views {

  public class TargetingArrow : MonoBehaviour {

    public enum PointerType {
      Attack
    }

    [SerializeField] private RectTransform line;
    [SerializeField] private Image lineImage;
    [SerializeField] private RectTransform pointer;
    [SerializeField] private Image pointerImage;
    [SerializeField] private CanvasGroup canvasGroup;

    [Header("Pointers")]
    [SerializeField] private Sprite attackPointer;

    [Header("Colors")]
    [SerializeField] private Color playerColor = Color.white;
    [SerializeField] private Color enemyColor = Config.warningColor;

    private Vector3 startPos;
    private Vector3 targetPos;
    private Color defaultColor;
    private Coroutine hideCoroutine;

    private const float hideDuration = 0.25f;

    public void SetStartPos(Vector3 pos, PointerType pointerType) {
      startPos = pos;
      // The target starts at the start point, so the arrow has zero length until SetTargetPos is
      // called.
      targetPos = pos;

      switch(pointerType) {
        case PointerType.Attack:
          pointerImage.sprite = attackPointer;
          break;
      }

      UpdateArrow();
    }

    public void SetTargetPos(Vector3 pos) {
      targetPos = pos;
      UpdateArrow();
    }

    // The player's arrow follows the pointer, the enemy's arrow is only shown
    public void Show(bool isPlayer = true) {
      // Cancels a fade still running, which would otherwise deactivate the arrow just shown.
      StopHide();

      // Stored so that ResetLineColor can undo an OverrideLineColor.
      defaultColor = isPlayer ? playerColor : enemyColor;
      ResetLineColor();
      canvasGroup.alpha = 1f;
      gameObject.SetActive(true);
    }

    public void OverrideLineColor(Color color) {
      lineImage.color = color;
      pointerImage.color = color;
    }

    public void ResetLineColor() {
      OverrideLineColor(defaultColor);
    }

    public void HideConfirmed() {
      // Inactive objects cannot start coroutines, so the fade is skipped.
      if(!gameObject.activeInHierarchy) {
        gameObject.SetActive(false);
        return;
      }

      StopHide();
      hideCoroutine = StartCoroutine(DoHide());
    }

    public void HideCanceled() {
      StopHide();
      gameObject.SetActive(false);
    }

    private void StopHide() {
      if(hideCoroutine != null) {
        StopCoroutine(hideCoroutine);
        hideCoroutine = null;
      }
    }

    private IEnumerator DoHide() {
      float time = 0;
      while(time < hideDuration) {
        // Alpha falls linearly, for example to 0.5 after 0.125 seconds.
        canvasGroup.alpha = 1f - time / hideDuration;
        time += Time.deltaTime;
        yield return null;
      }

      canvasGroup.alpha = 0f;
      hideCoroutine = null;
      gameObject.SetActive(false);
    }

    private void UpdateArrow() {
      // World points are converted into this transform's space, so the line's local position,
      // rotation and width agree.
      Vector3 localStart = transform.InverseTransformPoint(startPos);
      Vector3 localTarget = transform.InverseTransformPoint(targetPos);
      Vector3 delta = localTarget - localStart;
      // A delta of (0, 10) gives 90 degrees, pointing both line and pointer straight up.
      float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;

      line.localPosition = localStart + delta * 0.5f;
      line.localRotation = Quaternion.Euler(0, 0, angle);
      // The width equals the distance and the line sits at the midpoint, so it spans from start to
      // tip.
      line.sizeDelta = new Vector2(delta.magnitude, line.sizeDelta.y);

      pointer.localPosition = localTarget;
      pointer.localRotation = Quaternion.Euler(0, 0, angle);
    }
  }
}
