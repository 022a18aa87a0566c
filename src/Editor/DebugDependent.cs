/*
 * On Start, hides its object when hideIfNotDebug is set; otherwise destroys it when
 * destroyIfNotDebug is set. Hiding wins if both are set.
 */
using UnityEngine;

public class DebugDependent : MonoBehaviour
{
	public bool hideIfNotDebug = true;
	public bool destroyIfNotDebug;

	void Start ()
	{
		if (hideIfNotDebug)
		{
			this.gameObject.SetActive(false);
		}
		else if (destroyIfNotDebug)
		{
			Destroy(this.gameObject);
		}
	}
}
