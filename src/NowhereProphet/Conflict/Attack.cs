using UnityEngine;

namespace NowhereProphet.Conflict
{
	/// <summary>
	/// Container for an attack processed by the battlefield coroutines.
	/// </summary>
	public class Attack
	{
		/// <summary>
		/// There is no constructor; fields not set keep their defaults.
		/// </summary>
		public int damage;
		public DamageType damageType;
		public GameObject fx;
		public Leader source;
		public bool sufferRetaliation;
		public bool exhaustFollower;
	}
}
