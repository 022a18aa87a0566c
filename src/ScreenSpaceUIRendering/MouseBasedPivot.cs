/*
 * Moves this element's pivot toward the mouse's screen position, normalized to 0–1 and clamped, on
 * the enabled axes only, by at most maxSpeed per frame.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class MouseBasedPivot : MonoBehaviour
{
	public bool moveHorizontal = true;
	public bool moveVertical;
	public float maxSpeed = 0.1f;
	
	private RectTransform rectTransform;
	private Vector2 targetPos = new Vector2();
	private Vector2 posDelta;
	private float xPos, yPos;
	
	// Use this for initialization
	void Start () 
	{
		rectTransform = GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(moveHorizontal)
		{
			targetPos.x = Mathf.Clamp01(Input.mousePosition.x / Screen.width);
		}
		else targetPos.x = rectTransform.pivot.x;
		
		if(moveVertical)
		{
			targetPos.y = Mathf.Clamp01(Input.mousePosition.y / Screen.height);
		}
		else targetPos.y = rectTransform.pivot.y;
		
		posDelta = targetPos - rectTransform.pivot;
		// Caps the step's length, not each axis: with maxSpeed 0.1, a delta of (0.3, 0.4) becomes
		// (0.06, 0.08).
		if(posDelta.magnitude > maxSpeed) posDelta = posDelta.normalized*maxSpeed;
		
		rectTransform.pivot += posDelta;
	}
}
