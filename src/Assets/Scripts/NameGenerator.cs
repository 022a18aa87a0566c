/*
 * Loads newline-separated name lists from text resources once, caches them in static arrays, and
 * picks random entries for followers, shame names and towns. Init must run before any getter,
 * because the arrays stay null until then. A missing resource yields a one-entry "Unnamed" list.
 * Beast and drone tags bypass gender, and a Shared gender flips a coin between the male and female
 * lists.
 */
using UnityEngine;

namespace NowhereProphet
{
	public static class NameGenerator
	{
		private static bool init = false;

		private static string[] simpleNamesMale;
		private static string[] simpleNamesFemale;
		private static string[] specialNamesMale;
		private static string[] specialNamesFemale;

		private static string[] beastNames;
		private static string[] droneNames;

		private static string[] shameNamesHuman;
		private static string[] shameNamesBeast;
		private static string[] shameNamesDrone;

		//Town Names
		private static string[] townFirst;
		private static string[] townLast;

		/// <summary>
		/// "\r\n" comes first so Windows line ends split as one unit. Empty entries are removed, so
		/// blank lines and trailing newlines add no empty names.
		/// </summary>
		private static readonly string[] separators = new string[] { "\r\n", "\n" };

		public static void Init()
		{
			// Repeat calls return immediately, so each resource is loaded at most once.
			if (init)
			{
				return;
			}

			simpleNamesMale = GetNamesFromFile("Names/simpleNamesMale");
			simpleNamesFemale = GetNamesFromFile("Names/simpleNamesFemale");
			specialNamesMale = GetNamesFromFile("Names/specialNamesMale");
			specialNamesFemale = GetNamesFromFile("Names/specialNamesFemale");
			beastNames = GetNamesFromFile("Names/specialNamesBeast");
			droneNames = GetNamesFromFile("Names/specialNamesDrone");

			shameNamesHuman = GetNamesFromFile("Names/shameNamesHuman");
			shameNamesBeast = GetNamesFromFile("Names/shameNamesBeast");
			shameNamesDrone = GetNamesFromFile("Names/shameNamesDrone");

			townFirst = GetNamesFromFile("Names/townFirst");
			townLast = GetNamesFromFile("Names/townLast");

			init = true;
		}

		private static string[] GetNamesFromFile(string filename)
		{
			TextAsset namesFile = Resources.Load(filename) as TextAsset;

			if (namesFile == null)
			{
				Debug.Log("[NameGenerator] File " + filename + " does not exist");
				return new string[] { "Unnamed" };
			}

			return namesFile.text.Split(separators, System.StringSplitOptions.RemoveEmptyEntries);
		}

		public static string GetFollowerName(bool? isSpecial = null)
		{
			// Picks each gender with 50% probability. A null isSpecial becomes a 10% roll, and the
			// tag defaults to NONE.
			Convoy.Gender gender = (Random.value <= 0.5f) ? Convoy.Gender.Male : Convoy.Gender.Female;

			if (isSpecial == null)
			{
				isSpecial = (Random.value <= 0.1f);    // 10% chance of getting a special name.
			}

			return GetFollowerName(gender, isSpecial.Value);
		}

		public static string GetFollowerName(Convoy.Gender gender)
		{
			bool isSpecial = (Random.value <= 0.1f);    // 10% chance of getting a special name.

			return GetFollowerName(gender, isSpecial);
		}

		/// <summary>
		/// The tag takes priority: BEAST and DRONE ignore both gender and isSpecial.
		/// </summary>
		public static string GetFollowerName(Convoy.Gender gender, bool isSpecial, CardTag followerTag = CardTag.NONE)
		{
			if(followerTag == CardTag.BEAST)
			{
				return beastNames.GetRandom();
			}

			if(followerTag == CardTag.DRONE)
			{
				return droneNames.GetRandom();
			}

			if (!isSpecial)
			{
				return GetSimpleFollowerName(gender);
			}

			return GetSpecialFollowerName(gender);
		}

		public static string GetSimpleFollowerName(Convoy.Gender gender)
		{
			// Male always uses the male list, Shared uses it half the time, and everything else
			// falls through to the female list.
			if (gender == Convoy.Gender.Male || (gender == Convoy.Gender.Shared && Random.value <= 0.5f))
			{
				return simpleNamesMale.GetRandom();
			}

			return simpleNamesFemale.GetRandom();
		}

		public static string GetSpecialFollowerName(Convoy.Gender gender)
		{
			if (gender == Convoy.Gender.Male || (gender == Convoy.Gender.Shared && Random.value <= 0.5f))
			{
				return specialNamesMale.GetRandom();
			}

			return specialNamesFemale.GetRandom();
		}
		
		public static string GetShameName(CardTag followerTag = CardTag.NONE)
		{
			switch (followerTag)
			{
				case CardTag.BEAST:
					return shameNamesBeast.GetRandom();

				case CardTag.DRONE:
					return shameNamesDrone.GetRandom();

				default:
					return shameNamesHuman.GetRandom();
			}
		}

		//Town Names
		public static string GetRandomTownName()
		{
			// Joins the two parts with no separator.
			return townFirst.GetRandom() + townLast.GetRandom();
		} 
	}
}
