/*
 * Base class for managers served by SbManagerProvider, which calls Init.
 */
using UnityEngine;

public class SbAbstractManager : MonoBehaviour {
	public virtual void Init() { }
}
