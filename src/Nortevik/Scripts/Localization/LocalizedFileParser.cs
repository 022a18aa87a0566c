/*
 * Turns the text of a translation file into a key-to-value dictionary. The text is read as a run
 * of double-quoted strings taken in pairs, key first and then value, and anything between the
 * quoted strings is skipped. Each value then has its backslash-escaped quotes collapsed to plain
 * quotes.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Nortevik.Localization {
	internal class LocalizedFileParser {
		/// <summary>
		/// Any exception from DoParse reaches the caller. For example, a key that appears twice in
		/// one file makes result.Add throw ArgumentException.
		/// </summary>
		public static Dictionary<string, string> Parse(string data) {
			try {
				return DoParse(data);
			}
			catch (Exception e) {
				throw e;
			}
		}

		private static Dictionary<string, string> DoParse(string data) {
			var result = new Dictionary<string, string>();
			int index = 0;
			while (index < data.Length) {
				// With input "a" "b" "c", the pair a to b is added. The key c has no following
				// quoted string, so its value comes back null and the pair c to null is added.
				string key = GetNextString(data, ref index);
				if (key != null) {
					string value = GetNextString(data, ref index);
					string fixedValue = value;
					if (TryToUnescape(ref fixedValue))
					{
						value = fixedValue;
					}
					result.Add(key, value);
				}
			}
			return result;
		}

		private static string GetNextString(string data, ref int index) {
			bool open = false;
			int start = index;
			for (int i = index; i < data.Length; i++) {
				if (data[i] == '"') {
					// A quote preceded by a backslash neither opens nor closes a string. So "say
					// \"hi\"" yields say \"hi\", which TryToUnescape later turns into say "hi".
					if (i == 0 || data[i - 1] != '\\') {
						if (!open) {
							start = i + 1;
							open = true;
						}
						else {
							open = false;
							index = i + 1;
							return data.Substring(start, i - start);
						}
					}
				}
			}
			// When no complete quoted string remains, index moves to the end, so the loop in
			// DoParse stops.
			index = data.Length;
			return null;
		}

		//
		// copy of System.String.Unescape code
		// which is not access from this nunit-lite test
		//
		private static bool TryToUnescape(ref string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;
			int matchIndex;
			int startIndex = 0;

			// Returns true only if a backslash occurs somewhere other than the last character.
			// Only \" is collapsed, to a quote; any other pair such as \n is copied as its two
			// characters, so a\"b\n becomes a"b\n.
			while ((matchIndex = text.IndexOf('\\', startIndex)) >= 0)
			{
				if (matchIndex == text.Length - 1)
					break;

				StringBuilder result = new StringBuilder(text.Length);

				while (startIndex < text.Length)
				{
					result.Append(text, startIndex, matchIndex - startIndex);
					if (matchIndex >= text.Length)
						break;

					switch (text[matchIndex + 1])
					{
						case '"': result.Append('\"');  break;
						default: result.Append(text, matchIndex, 2); break;
					}

					startIndex = matchIndex + 2;
					matchIndex = text.IndexOf('\\', startIndex);
					// When no further backslash exists, or only a trailing one, matchIndex jumps
					// to the end. The next pass then copies the rest of the text and stops.
					if (matchIndex < 0 || matchIndex == text.Length - 1)
						matchIndex = text.Length;
				}
				text = result.ToString();
				return true;
			}
			return false;
		}
	}
}
