using UnityEngine;

namespace Nortevik.Localization {
	/// <summary>
	///
	/// base class for all localized UI elements
	/// 
	/// </summary>

	public abstract class LocalizedElement<T> : MonoBehaviour where T : Component {
		public abstract void UpdateElement();

		/// <summary>
		/// Runs once. Later language changes only show after an explicit UpdateElement call.
		/// </summary>
		protected virtual void Start() {
			this.UpdateElement();
		}
	}
}
