using NowhereProphet.Views;

// A main screen of a game part (road, rest, conflict): showing it clears the screen history and sets the top bar.
public abstract class AbstractParentScreenController : AbstractScreenController {
	protected abstract TopBarView.ShowMode GetTopBarViewMode();

	public override void OnCreate(ScreenParams screenParams) {
		base.OnCreate(screenParams);
		TopBarView.SetShowMode(GetTopBarViewMode());
	}
}
