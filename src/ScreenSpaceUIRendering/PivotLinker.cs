/*
 * Copies a chosen RectTransform's pivot onto this element every frame; with no target assigned,
 * the component destroys itself in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class PivotLinker : MonoBehaviour
{
	[SerializeField] [Tooltip("The RectTransform whos pivot will be mirrored on this object")]
	private RectTransform targetTransform;
	
	private RectTransform rectTransform;
	
	private void Awake()
	{
		if(targetTransform == null)
		{
			Destroy(this);
		}
		rectTransform = GetComponent<RectTransform>();
	}
	
	private void Update () 
	{
		rectTransform.pivot = targetTransform.pivot;
	}
}
