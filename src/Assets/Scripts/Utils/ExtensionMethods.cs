/*
 * The random helpers all pick indices through RandomIndex, which uses the given System.Random or,
 * if none is passed, UnityEngine.Random. Passing a seeded generator therefore makes picks and
 * shuffles repeatable. The rest are small list, dictionary and stack shortcuts, plus FillList,
 * which grows and reuses a pool of views to match a data list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NowhereProphet.Views;

public static class ExtensionMethods {
	private static int RandomIndex(int count, System.Random rnd) {
		if (rnd == null)
			return Random.Range(0, count);

		return rnd.Next(count);
	}

	public static T GetRandom<T>(this IList<T> list, System.Random rnd = null) {
		if (list == null || list.Count == 0)
			return default(T);

		return list[RandomIndex(list.Count, rnd)];
	}

	public static T[] GetRandomPicks<T>(this T[] array, int numPicks, System.Random rnd = null) {
		return PickRandom(array, numPicks, rnd).ToArray();
	}

	public static List<T> GetRandomPicks<T>(this List<T> list, int numPicks, System.Random rnd = null) {
		return PickRandom(list, numPicks, rnd);
	}

	private static List<T> PickRandom<T>(IList<T> source, int numPicks, System.Random rnd) {
		List<T> pool = new List<T>(source);
		pool.Shuffle(rnd);

		// Cutting a shuffled copy keeps picks distinct by position. Asking for more picks than
		// there are items returns all of them shuffled, and the source is never changed.
		if (numPicks < pool.Count)
			pool.RemoveRange(numPicks, pool.Count - numPicks);

		return pool;
	}

	public static TValue GetRandomValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, System.Random rnd = null) {
		if (dictionary.Count == 0)
			return default(TValue);

		int index = RandomIndex(dictionary.Count, rnd);
		foreach (KeyValuePair<TKey, TValue> pair in dictionary) {
			// Walks the enumeration order to the chosen position; for example, index 2 returns the
			// third pair enumerated.
			if (index-- == 0)
				return pair.Value;
		}

		return default(TValue);
	}

	public static void Shuffle<T>(this IList<T> list, System.Random rnd = null) {
		// Fisher–Yates shuffle: each position, from the end down, swaps with a random position at
		// or before it. Lists of 0 or 1 items are left as they are.
		for (int i = list.Count - 1; i > 0; i--) {
			int j = RandomIndex(i + 1, rnd);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}

	public static List<T> ShallowCopy<T>(this List<T> list) {
		return new List<T>(list);
	}

	public static KeyValuePair<TKey, TValue> Peek<TKey, TValue>(this Dictionary<TKey, TValue> dictionary) {
		foreach (KeyValuePair<TKey, TValue> pair in dictionary)
			return pair;

		return default(KeyValuePair<TKey, TValue>);
	}

	/// <summary>
	/// Removes from the front, not the end; on an empty list the indexer throws.
	/// </summary>
	public static T Pop<T>(this List<T> list) {
		T first = list[0];
		list.RemoveAt(0);
		return first;
	}

	public static bool IsEmpty<T>(this Stack<T> stack) {
		return stack.Count == 0;
	}

	public static void FillList<TView, TData>(this LayoutGroup parent, ref List<TView> views, TView prefab, IList<TData> data)
		where TView : LinkedObjectButton<TData>
		where TData : class {
		if (views == null)
			views = new List<TView>();

		// Views are only ever added, never destroyed. Unused ones are deactivated and unlinked
		// with null, which is why TData must be a class.
		while (views.Count < data.Count)
			views.Add(Object.Instantiate(prefab, parent.transform));

		for (int i = 0; i < views.Count; i++) {
			bool isUsed = i < data.Count;
			views[i].gameObject.SetActive(isUsed);
			views[i].SetLinkedObject(isUsed ? data[i] : null);
		}
	}
}
