using System.Collections;
using UnityEngine;

// Base of every screen the ScreenManager shows: OnCreate, OnStartShow, OnShown, then OnCover/OnUncover while overlays
// lie on top, OnStartHiding, OnHidden and OnKill when another screen replaces it.
public abstract class AbstractScreenController : MonoBehaviour {
	public virtual void OnCreate(ScreenParams screenParams) {
		GetViewGameObject().SetActive(true);
	}

	public virtual IEnumerator OnStartShow(ScreenParams screenParams, AnimationParams animParams) {
		yield break;
	}

	public virtual void OnShown(ScreenParams screenParams) {
	}

	public virtual void OnCover(ScreenParams screenParams) {
	}

	public virtual void OnUncover(ScreenParams screenParams) {
	}

	public virtual IEnumerator OnStartHiding(ScreenParams screenParams, AnimationParams animParams) {
		yield break;
	}

	public virtual void OnHidden(ScreenParams screenParams) {
		GetViewGameObject().SetActive(false);
	}

	public virtual void OnKill(ScreenParams screenParams) {
	}

	public GameObject GetViewGameObject() {
		return gameObject;
	}
}
