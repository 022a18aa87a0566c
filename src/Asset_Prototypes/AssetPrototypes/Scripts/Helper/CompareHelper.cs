/*
 * Comparison helpers for effect conditions: single-value Compare overloads for int, float and
 * bool, and list overloads that compare each element against a reference and fold the results with
 * And or Or through BooleanListCompare. The fold is seeded by the first element, so an empty
 * sequence returns false even under And. Unrecognised CompareMethod values compare as true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NowhereProphet.AssetPrototypes;
using UnityEngine;
using System.Linq;

namespace NowhereProphet.AssetPrototypes.Effects {

	public static class CompareHelper {
		/// <summary>
		/// Tolerance used only for float equality; e.g. 1.004 and 1.01 differ by 0.006 and count as
		/// equal. The ordering comparisons ignore it.
		/// </summary>
		private const float floatPrecision = 0.01f;

		public static bool ListToSingleBoolCompare( IEnumerable<bool> boolList, bool refValue, ListCompareMethod listCompareMethod ) {
			// Each bool maps to whether it matches refValue, so the fold tests agreement with
			// refValue rather than plain truth.
			IEnumerable<Boolean> tmpList = boolList.Select( x => Compare( x, refValue ) );
			return BooleanListCompare( tmpList, listCompareMethod );
		}

		public static bool ListToSingleBoolCompare( IEnumerable<bool> boolList, ListCompareMethod compareMethod ) {
			return BooleanListCompare( boolList, compareMethod );
		}

		public static bool ListToSingleBoolCompare( IEnumerable<int> intList, int refValue, CompareMethod directCompareMethod ) {
			// Defaults to And, so every element must satisfy the comparison.
			return ListToSingleBoolCompare( intList, refValue, directCompareMethod, ListCompareMethod.And );
		}

		public static bool ListToSingleBoolCompare( IEnumerable<int> intList, int refValue, CompareMethod directCompareMethod, ListCompareMethod listCompareMethod ) {
			IEnumerable<Boolean> tmpList = intList.Select( x => Compare( x, refValue, directCompareMethod ) );
			return BooleanListCompare( tmpList, listCompareMethod );
		}

		public static bool ListToSingleBoolCompare( IEnumerable<float> floatList, float refValue, CompareMethod directCompareMethod, ListCompareMethod listCompareMethod ) {
			IEnumerable<Boolean> tmpList = floatList.Select( x => Compare( x, refValue, directCompareMethod ) );
			return BooleanListCompare( tmpList, listCompareMethod );
		}

		public static bool BooleanListCompare( IEnumerable<bool> booleanList ) {
			return BooleanListCompare( booleanList, ListCompareMethod.And );
		}

		public static bool BooleanListCompare( IEnumerable<bool> booleanList, ListCompareMethod listCompareMethod ) {
			// An empty list returns false for both And and Or.
			if ( booleanList.Count() == 0 ) {
				return false;
			}

			// null means no element has been seen yet, so the first element seeds the result
			// instead of a fixed true or false.
			bool? result = null;
			foreach ( bool tmpResult in booleanList ) {
				result = GetResult( result, tmpResult, listCompareMethod );// update for next check
			}

			return result ?? false; //impossible to return null
		}

		/// <summary>
		/// Any method other than Or folds with And; e.g. [true, false, true] gives false under And
		/// and true under Or.
		/// </summary>
		private static bool GetResult( bool? result, bool tmpResult, ListCompareMethod listCompareMethod ) {
			if ( !result.HasValue ) {
				return tmpResult;
			}

			if ( listCompareMethod == ListCompareMethod.Or ) {
				return result.Value || tmpResult;
			} else {
				return result.Value && tmpResult;

			}
		}

		public static bool Compare( float a, float b, CompareMethod cm ) {
			switch ( cm ) {
				case CompareMethod.Equal:
					return ( Mathf.Abs( a - b ) <= floatPrecision );
				case CompareMethod.GreaterThan:
					return a > b;
				case CompareMethod.LessThan:
					return a < b;
				case CompareMethod.GreaterOrEqualTo:
					return a >= b;
				case CompareMethod.LessOrEqualTo:
					return a <= b;
				default:
					// Unrecognised methods make the comparison pass.
					return true;
			}
		}

		public static bool Compare( int a, int b, CompareMethod cm ) {
			switch ( cm ) {
				case CompareMethod.Equal:
					return a == b;
				case CompareMethod.GreaterThan:
					return a > b;
				case CompareMethod.LessThan:
					return a < b;
				case CompareMethod.GreaterOrEqualTo:
					return a >= b;
				case CompareMethod.LessOrEqualTo:
					return a <= b;
				default:
					return true;
			}
		}

		public static bool Compare( bool a, bool b ) {
			return a == b;
		}
	}
}
