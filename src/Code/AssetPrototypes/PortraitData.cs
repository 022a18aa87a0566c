/*
 * Holds a character's portrait sprites for three actions, each in a normal and a hurt state, and
 * maps a requested action and state to a sprite with fallbacks.
 */
using UnityEngine;

namespace NowhereProphet.AssetPrototypes
{
	public class PortraitData : LinkableAsset
	{
		public enum Action
		{
			IDLE = 0,
			ACT = 1,
			PAIN = 2,
		}

		public enum State
		{
			NORMAL = 0,
			HURT = 1,
		}

		[SerializeField]
		private Sprite idle;
		[SerializeField]
		private Sprite act;
		[SerializeField]
		private Sprite pain;
		[SerializeField]
		private Sprite idleHurt;
		[SerializeField]
		private Sprite actHurt;
		[SerializeField]
		private Sprite painHurt;

		public Sprite GetPortrait(Action action)
		{
			return GetPortrait(action, State.NORMAL);
		}

		/// <summary>
		/// Missing sprites fall back as follows. Normal ACT or PAIN falls back to idle, and hurt
		/// IDLE falls back to idle. Hurt ACT or PAIN falls back to the normal version of the same
		/// action. For example, hurt ACT with neither actHurt nor act set returns idle.
		/// </summary>
		public Sprite GetPortrait(Action action, State state)
		{
			if (state == State.NORMAL && action == Action.IDLE)
				return idle;
			if (state == State.NORMAL && action == Action.ACT)
				return act ?? idle;
			if (state == State.NORMAL && action == Action.PAIN)
				return pain ?? idle;
			if (state == State.HURT && action == Action.IDLE)
				return idleHurt ?? idle;
			if (state == State.HURT && action == Action.ACT)
				return actHurt ?? GetPortrait(action, State.NORMAL);
			if (state == State.HURT && action == Action.PAIN)
				return painHurt ?? GetPortrait(action, State.NORMAL);

			return idle;
		}
	}
}
