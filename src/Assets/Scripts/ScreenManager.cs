/*
 * Runs screen navigation as a singleton: one base screen at a time, a stack of overlays above it,
 * and a history of earlier screens for going back. Static Trigger methods start coroutines on
 * Instance. The navigation coroutines take a counted interface lock, wait for the controllers' own
 * hide and show coroutines, then unlock and fire the lifecycle callbacks (OnCreate, OnShown,
 * OnCover, OnUncover, OnHidden, OnKill). While the lock is held, input modules and tooltips are
 * off and new navigation requests are dropped. A click catcher sits just under the top overlay and
 * closes it on click unless it is a popup; Instance is set in Awake, which the static members
 * depend on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScreenManager : MonoBehaviour {
	/// <summary>
	/// Stack limit: a popup is refused once the stack holds this many entries, and a non-popup
	/// overlay once it holds one fewer.
	/// </summary>
	private static readonly int maxNumOverlays = 3;   // max number of overlay layers (might change later)

	public Canvas overlayCanvas;
	public Image clickCatcher;
	public ScreenMessageView messageView;
	public NowhereProphet.Views.BlackoutFader screenFader;
	public NowhereProphet.Views.PauseMenu pauseMenu;

	private AbstractScreenController currentScreenController;
	/// <summary>
	/// Overlays above the base screen; the top one is what RemoveTopOverlay closes and what
	/// GetTopView returns.
	/// </summary>
	private Stack<AbstractOverlayController> overlayStack = new Stack<AbstractOverlayController>(maxNumOverlays);
	/// <summary>
	/// Screens to return to; TriggerShowScreen pushes the outgoing screen, and pops it when
	/// navigating back to the top entry.
	/// </summary>
	private Stack<AbstractScreenController> screenHistory = new Stack<AbstractScreenController>(3);

	private bool isAnimating = false;
	/// <summary>
	/// Nesting count for LockInterface and UnlockInterface; input stays off while it is above zero.
	/// </summary>
	private int activeScreenLocks = 0;

	/// <summary>
	/// True when the top overlay is a popup; this blocks closing it through the click catcher.
	/// </summary>
	private bool hasActivePopup;
	private bool hasActiveClickCatcher;
	private System.Action onClickCatcherClicked;

	public static ScreenManager Instance { get; private set; }

	/// <summary>
	/// Input modules captured on the first lock, so the last unlock re-enables exactly those.
	/// </summary>
	private static BaseInputModule[] inputModules;

	void Awake() {
		// A click outside the overlays closes the top one, except during a transition, with no
		// catcher shown, or when a popup is on top.
		onClickCatcherClicked = () => {
			if(IsLocked() || !hasActiveClickCatcher || hasActivePopup) return;
			StartCoroutine(RemoveTopOverlay());
		};
		Instance = this;
		ProcessClickCatcher();
		messageView.Init();
	}

	/// <summary>
	/// Event callback for the catcher; the event data is not used.
	/// </summary>
	public void ClickCatcherClicked(BaseEventData clickData) {
		onClickCatcherClicked();
	}

	/// <summary>
	/// Shows or hides the catcher to match whether any overlay exists. It is moved to the last
	/// sibling before the top overlay is moved there (see PushOnOverlayStack and ShowTopOverlay),
	/// which leaves it directly beneath that overlay.
	/// </summary>
	private void ProcessClickCatcher() {
		var anyOverlay = !overlayStack.IsEmpty();
		if(anyOverlay) {
			if(!hasActiveClickCatcher) {
				hasActiveClickCatcher = true;
				clickCatcher.gameObject.SetActive(true);
				clickCatcher.canvasRenderer.SetAlpha(0f);
				// Fades in from transparent over 0.1 s; the third argument ignores time scale, so
				// the fade also runs while the game is paused.
				clickCatcher.CrossFadeAlpha(1f, .1f, true);
			}
			clickCatcher.transform.SetAsLastSibling();
			// Cancels a HideClickCatcher still pending from a fade-out, so reopening an overlay
			// within 0.1 s doesn't leave the catcher deactivated.
			CancelInvoke();
		}
		else if(!anyOverlay && hasActiveClickCatcher) {
			hasActiveClickCatcher = false;
			clickCatcher.CrossFadeAlpha(0f, .1f, true);
			// Deactivates the object once the 0.1 s fade has finished.
			Invoke("HideClickCatcher", .1f);
		}
	}

	private void HideClickCatcher() {
		clickCatcher.gameObject.SetActive(false);
	}

	public static void TriggerShowLastScreen(ScreenParams screenParams = null, AnimationParams animParams = null) {
		// Peeks rather than pops: TriggerShowScreen then finds the target on top of the history
		// and pops it there.
		if(Instance.screenHistory.Count == 0 || IsLocked()) return;
		var lastScreenController = Instance.screenHistory.Peek();
		if(lastScreenController != null) TriggerShowScreen(lastScreenController, screenParams, animParams);
	}

	public static void TriggerShowScreen(AbstractScreenController screenController, ScreenParams screenParams = null, AnimationParams animParams = null) {
		if(IsLocked()) return;
		// Showing a parent screen starts a fresh history.
		if(screenController is AbstractParentScreenController)
			Instance.screenHistory.Clear();
		else {
			// Going to the screen on top of the history counts as going back and pops it; any
			// other target pushes the outgoing screen, which can be null before the first screen.
			// Example: showing A, then B, pushes A; showing A again pops it and empties the
			// history.
			if(Instance.screenHistory.Count > 0 && Instance.screenHistory.Peek() == screenController)
				Instance.screenHistory.Pop();
			else
				Instance.screenHistory.Push(Instance.currentScreenController);
		}
		Instance.StartCoroutine(Instance.ShowScreen(screenController, screenParams, animParams));
	}

	/// <summary>
	/// There is no lock check here; AddOverlay checks both room and the lock itself.
	/// </summary>
	public static void TriggerShowOverlay(AbstractOverlayController screenController, ScreenParams screenParams = null, AnimationParams animParams = null) {
		Instance.StartCoroutine(Instance.AddOverlay(screenController, screenParams, animParams));
	}

	public static void TriggerRemoveTopOverlay() {
		Instance.StartCoroutine(Instance.RemoveTopOverlay());
	}

	public static void ShowMessage(string message) {
		Instance.messageView.ShowMessage(message);
	}

	public static void ShowMessage(string message, ScreenMessageView.MessageType type) {
		Instance.messageView.ShowMessage(message, type);
	}

	public static void SetFadeToBlack() {
		Instance.screenFader.SetAlpha(1f);
	}

	public static void TriggerFadeToBlack() {
		Instance.StartCoroutine(Instance.FadeToBlack());
	}

	public static void TriggerFadeFromBlack() {
		Instance.StartCoroutine(Instance.FadeFromBlack());
	}

	public IEnumerator FadeFromBlack() {
		if(screenFader == null) yield break;
		screenFader.FadeFromBlack();
		// Waits for the fade duration plus a small margin, so a caller yielding on this resumes
		// after the fade has finished.
		yield return new WaitForSeconds(screenFader.durationFadeFromBlack + 0.05f);
	}

	public IEnumerator FadeToBlack() {
		if(screenFader == null) yield break;
		screenFader.FadeToBlack();
		yield return new WaitForSeconds(screenFader.durationFadeToBlack + 0.05f);
	}

	public AbstractScreenController GetCurrentScreen() {
		return currentScreenController;
	}

	public IEnumerator ShowScreen(AbstractScreenController screenController, ScreenParams screenParams = null, AnimationParams animParams = null) {
		if(IsLocked()) yield break;

		// Showing the current screen again only repeats OnShown: there is no hide, no overlay
		// clearing and no lock.
		if(screenController == currentScreenController) {
			screenController.OnShown(screenParams);
			yield break;
		}

		// The lock is held for the whole swap, so no other navigation can start between hiding the
		// old screen and showing the new one.
		LockInterface();
		if(currentScreenController != null) {
			yield return StartCoroutine(Hide(currentScreenController, screenParams, animParams));
			// call cleanup function of previous screenController
			currentScreenController.OnKill(screenParams);
		}

		// Open overlays are dropped without animation whenever the base screen changes.
		ClearOverlayStack(screenParams);

		if(messageView != null) messageView.AbortMessage();

		currentScreenController = screenController;

		if(screenController != null) {
			// let the screen prepare everything for showing
			screenController.OnCreate(screenParams);
			// add the screen
			yield return StartCoroutine(Show(screenController, screenParams, animParams));

			// Unlocking before OnShown lets OnShown start further navigation, which would
			// otherwise be dropped as locked.
			UnlockInterface();
			screenController.OnShown(screenParams);
			SelectFirstItem(screenController);
		}
		else {
			// A null target leaves no screen shown and only releases the lock.
			UnlockInterface();
		}
	}

	/// <summary>
	/// Pops every overlay and calls OnHidden and OnKill on each without hide animations, then sends
	/// OnUncover and updates the catcher.
	/// </summary>
	private void ClearOverlayStack(ScreenParams screenParams) {
		if(!HasActiveOverlay()) return;
		hasActivePopup = false;
		while(!overlayStack.IsEmpty()) {
			var overlayController = overlayStack.Pop();
			if(overlayController != null) {
				overlayController.OnHidden(screenParams);
				overlayController.OnKill(screenParams);
			}
		}
		currentScreenController.OnUncover(screenParams);
		ProcessClickCatcher();
	}
		
	public bool HasActiveOverlay() {
		return !overlayStack.IsEmpty();
	}

	public bool CanCancelOverlay() {
		// Popups can't be cancelled; the result is also false when no overlay is open.
		return overlayStack.Count > 0 && !overlayStack.Peek().IsPopup;
	}

	public bool IsCurrentScreen(AbstractScreenController screen) {
		// The base screen still counts as current while overlays cover it, because it is compared
		// after the top overlay.
		if(overlayStack.Count > 0 && overlayStack.Peek() == screen) return true;
		return (currentScreenController == screen);
	}

	public IEnumerator AddOverlay(AbstractOverlayController overlayController, ScreenParams screenParams = null, AnimationParams animParams = null) {
		// An overlay refused for lack of room is killed right away; a request dropped because of
		// the lock is not.
		if(!CanAddOverlay(overlayController)) yield break;
		if(IsLocked()) yield break;

		LockInterface();
		// OnCover goes to whatever was on top before the push: either the base screen or the
		// previous overlay.
		GetTopView().OnCover(screenParams);
		PushOnOverlayStack(overlayController);

		// let the screen prepare everything for showing
		overlayController.OnCreate(screenParams);
		// add the screen
		yield return StartCoroutine(Show(overlayController, screenParams, animParams));

		UnlockInterface();
		overlayController.OnShown(screenParams);
		SelectFirstItem(overlayController);
	}

	private bool CanAddOverlay(AbstractOverlayController overlayController) {
		if(HasRoomForOverlay(overlayController)) return true;
		overlayController.OnKill(null);
		return false;
	}

	private bool HasRoomForOverlay(AbstractOverlayController overlayController) {
		// With the limit of 3, a popup is refused at 3 entries and a non-popup at exactly 2, so
		// with two overlays open only a popup can still be added.
		if(overlayController.IsPopup && overlayStack.Count == ScreenManager.maxNumOverlays) {
			Debug.LogWarning("[ScreenManager] No more room on the stack for additional popup");
			return false;
		}
		if(!overlayController.IsPopup && overlayStack.Count == (ScreenManager.maxNumOverlays - 1)) {
			Debug.LogWarning("[ScreenManager] No more room on the stack for overlay");
			return false;
		}
		return true;
	}

	private void PushOnOverlayStack(AbstractOverlayController topScreenController) {
		overlayStack.Push(topScreenController);
		ProcessClickCatcher();
		hasActivePopup = topScreenController.IsPopup;
		var overlayGO = topScreenController.GetViewGameObject();
		// Reparents to the overlay canvas while keeping local position, rotation and scale, then
		// places the view after the click catcher that was just moved last.
		overlayGO.transform.SetParent(overlayCanvas.transform, false);
		overlayGO.transform.SetAsLastSibling();
	}

	public IEnumerator RemoveTopOverlay(ScreenParams screenParams = null, AnimationParams animParams = null) {
		if(IsLocked()) yield break;

		if(overlayStack.IsEmpty()) {
			Debug.LogWarning("No Overlay on Stack");
		} else {
			LockInterface();
			// get top screen from stack
			AbstractOverlayController overlayToRemove = overlayStack.Pop();
			// Popped before the hide animation, so hasActivePopup already reflects the overlay
			// that will end up on top.
			hasActivePopup = overlayStack.Count > 0 ? overlayStack.Peek().IsPopup : false;
			// hide the screen
			yield return StartCoroutine(Hide(overlayToRemove, screenParams, animParams));
			// call cleanup function of previous screenController
			overlayToRemove.OnKill(screenParams);

			// Restores layering and selection for the new top before unlocking.
			yield return StartCoroutine(ShowTopOverlay(screenParams, animParams));

			UnlockInterface();
			// OnUncover goes to the next overlay down, or to the base screen when no overlay is
			// left.
			GetTopView().OnUncover(screenParams);
		}
	}

	private IEnumerator ShowTopOverlay(ScreenParams screenParams, AnimationParams animParams) {
		ProcessClickCatcher();
		var topOverlay = GetTopOverlay();
		if(topOverlay != null) {
			topOverlay.GetViewGameObject().transform.SetAsLastSibling();
			SelectFirstItem(topOverlay);
		}
		else if(currentScreenController != null) {
			SelectFirstItem(currentScreenController);
		}
		yield break;
	}

	public AbstractOverlayController GetTopOverlay() {
		return !overlayStack.IsEmpty() ? overlayStack.Peek() : null;
	}

	public AbstractScreenController GetTopView() {
		return !overlayStack.IsEmpty() ? overlayStack.Peek() : currentScreenController;
	}

	public static void LockInterface() {
		// Only the first of nested locks touches input; later calls just count. Example:
		// ShowScreen locks (count 1) and a nested lock makes 2; one unlock leaves 1, so input
		// stays off.
		if(Instance.activeScreenLocks == 0) {
			var current = EventSystem.current;

			// Captures the modules present at this moment; UnlockInterface re-enables this same
			// array.
			inputModules = current.GetComponents<BaseInputModule>();
			NowhereProphet.Views.TooltipManager.Instance.Lock();
			for(int i = 0; i < inputModules.Length; i++) {
				inputModules[i].enabled = false;
			}
            
			current.enabled = false;
			current.enabled = true;
		}
		Instance.activeScreenLocks++;
	}

	public static void UnlockInterface() {
		// Extra unlocks at zero are ignored, so the count never goes negative.
		if(Instance.activeScreenLocks == 0) return;

		Instance.activeScreenLocks--;
		// Input and tooltips return only when the last lock is released.
		if(Instance.activeScreenLocks == 0) {
			NowhereProphet.Views.TooltipManager.Instance.Unlock();
			for(int i = 0; i < inputModules.Length; i++) {
				inputModules[i].enabled = true;
			}
		}
	}

	public static bool IsLocked() {
		return Instance.activeScreenLocks > 0;
	}

	public static void SelectFirstItemOnScreen() {
		// Does nothing before Instance is set.
		if(Instance != null) Instance.SelectFirstItem(Instance.GetTopView());
	}

	private void SelectFirstItem(AbstractScreenController screenController) {
	}

	private Selectable FindFirstEnabledSelectable (GameObject gameObject) {
		// Returns the first interactable Selectable in hierarchy order, or null if there is none.
		var selectables = gameObject.GetComponentsInChildren<Selectable>();
		for(var i = 0; i < selectables.Length; i++) {
			if(selectables[i].IsInteractable()) return selectables[i];
		}
		return null;
	}

	public static void SetSelected(GameObject go) {
		if(go != null)
			EventSystem.current.SetSelectedGameObject(go);
		else
			EventSystem.current.SetSelectedGameObject(null);
	}

	public AbstractScreenController GetTopElement() {
		// Gives the same result as GetTopView.
		return (overlayStack.IsEmpty()) ? currentScreenController : overlayStack.Peek();
	}

	/// <summary>
	/// Waits for the controller's own show coroutine to finish.
	/// </summary>
	private IEnumerator Show(AbstractScreenController screen, ScreenParams screenParams, AnimationParams animParams) {
		yield return StartCoroutine(screen.OnStartShow(screenParams, animParams));
	}

	/// <summary>
	/// OnHidden fires only after the hide animation has finished.
	/// </summary>
	private IEnumerator Hide(AbstractScreenController screen, ScreenParams screenParams, AnimationParams animParams) {
		yield return StartCoroutine(screen.OnStartHiding(screenParams, animParams));
		screen.OnHidden(screenParams);
	}
}
