/*
 * Script should be attached to an element with preloaded images serialized in the inspector
 */

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageFrameAnimator : MonoBehaviour
{
	public Sprite[] frames;
	/// <summary>
	/// Frames per second.
	/// </summary>
	public float animSpeed = 1.0f;
	
	private Image img;
	private float startTime;
	private int currentFrame, targetFrame;
	
	void OnEnable()
	{
		img = GetComponent<Image>();
		// Disabling itself keeps Update from indexing an empty array or a missing Image.
		if (img==null || frames.Length==0) {
			enabled = false;
		} else {
			startTime = Time.time;
			currentFrame = 0;
			img.sprite = frames[currentFrame];
		}
	}
	
	void Update()
	{
		// Example: animSpeed 2, four frames, 2.6 s elapsed: 5.2 mod 4 is 1.2, so frame 1.
		targetFrame = Mathf.FloorToInt(((Time.time-startTime)*animSpeed) % frames.Length);
		if(targetFrame != currentFrame) {
			currentFrame = targetFrame;
			img.sprite = frames[currentFrame];
		}
	}
}
