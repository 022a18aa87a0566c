using NowhereProphet.Conflict;

namespace NowhereProphet.AssetPrototypes.Effects
{
    public abstract class EffectCondition : Effect
    {
        //invert the condition, so we check the opposite of what we are supposed to check
		public bool invert;

        /// <summary>
        /// invert negates OnCheck, so a subclass that returns false for missing data makes an
        /// inverted condition pass.
        /// </summary>
        public bool CheckCondition(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
        {
			return invert ? !OnCheck(data, owner, source, target) : OnCheck(data, owner, source, target);
        }

		/// <summary>
		/// Returns true, so a subclass that does not override this always passes, or always fails
		/// when inverted.
		/// </summary>
		protected virtual bool OnCheck(ConflictData data, Leader owner, IEffectSource source, BoardToken target)
		{
			return true;
		}

	}
}
