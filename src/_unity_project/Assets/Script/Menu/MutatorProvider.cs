using System;
using System.Collections.Generic;

namespace NowhereProphet.Menu
{
	public class MutatorProvider
	{
		const int numMutators = 3;

		public Mutator[] GetMutators()
		{
			return GetMutators( new Random().Next() );
		}

		// The same seed (e.g. the day's date) always gives the same mutators,
		// at most one from each group (the part of the name before the underscore),
		// since mutators of one group replace each other.
		public Mutator[] GetMutators( int seed )
		{
			Random rnd = new Random( seed );
			List<Mutator> candidates = new List<Mutator>( ( Mutator[] ) Enum.GetValues( typeof( Mutator ) ) );
			List<Mutator> result = new List<Mutator>( numMutators );

			while( result.Count < numMutators && candidates.Count > 0 )
			{
				Mutator pick = candidates[rnd.Next( candidates.Count )];
				result.Add( pick );

				string group = GetGroup( pick );
				candidates.RemoveAll( m => GetGroup( m ) == group );
			}

			return result.ToArray();
		}

		static string GetGroup( Mutator mut )
		{
			string name = mut.ToString();
			int split = name.IndexOf( '_' );
			return split < 0 ? name : name.Substring( 0, split );
		}
	}
}
