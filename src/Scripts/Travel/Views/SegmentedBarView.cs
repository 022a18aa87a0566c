/*
 * Segments are created on demand and never destroyed. SetMaxCount grows the pool, hides the extras
 * and reapplies the stored count. For example, a max of 5 after a max of 8 leaves 8 images with 3
 * hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A bar of maxCount segments of which count show as filled.
public class SegmentedBarView : MonoBehaviour {
	[SerializeField] Image segmentPrefab;
	[SerializeField] Transform segmentParent;
	[SerializeField] Color filledColor = Color.white;
	[SerializeField] Color emptyColor = new Color(1f, 1f, 1f, 0.25f);

	List<Image> segments = new List<Image>();
	int count;

	public void SetMaxCount(int maxCount) {
		while (segments.Count < maxCount) {
			var segment = Instantiate(segmentPrefab, segmentParent);
			segments.Add(segment);
		}
		for (int i = 0; i < segments.Count; i++) {
			segments[i].gameObject.SetActive(i < maxCount);
		}
		SetCount(count);
	}

	public void SetCount(int newCount) {
		count = newCount;
		for (int i = 0; i < segments.Count; i++) {
			// Hidden segments are colored too, so they are already correct if shown again.
			segments[i].color = i < count ? filledColor : emptyColor;
		}
	}
}
