// An overlay lies on top of the current screen; it is instantiated for its showing and destroyed when killed.
// A popup must be answered: the click catcher does not close it.
public abstract class AbstractOverlayController : AbstractScreenController {
	public virtual bool IsPopup {
		get { return false; }
	}

	public override void OnKill(ScreenParams screenParams) {
		Destroy(GetViewGameObject());
	}
}
