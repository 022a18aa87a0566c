using UnityEngine;

// Shifts the pivot of its RectTransform a little towards the mouse position, for a parallax feel.
[RequireComponent(typeof(RectTransform))]
public class SubtlePivotShift : MonoBehaviour {
	public Vector2 maxShift = new Vector2(0.05f, 0.02f);
	public float speed = 2f;

	RectTransform rectTransform;
	Vector2 basePivot;

	void Awake() {
		rectTransform = GetComponent<RectTransform>();
		basePivot = rectTransform.pivot;
	}

	void OnDisable() {
		rectTransform.pivot = basePivot;
	}

	void Update() {
		var mouse = new Vector2(Mathf.Clamp01(Input.mousePosition.x / Screen.width), Mathf.Clamp01(Input.mousePosition.y / Screen.height));
		var offset = new Vector2((mouse.x - 0.5f) * 2f * maxShift.x, (mouse.y - 0.5f) * 2f * maxShift.y);
		rectTransform.pivot = Vector2.Lerp(rectTransform.pivot, basePivot + offset, speed * Time.deltaTime);
	}
}
