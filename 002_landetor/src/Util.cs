/*
 * Small static helpers: summing integer dictionaries, appending lists, swapping values,
 * approximate float comparison, type checks and a delayed-call coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using landetor.GameLogic.Board.Unit;
using UnityEngine;
using UnityEngine.EventSystems;


namespace landetor
{
	public class Util
	{
		/// <summary>
		/// Adds b's counts into a; keys present only in b are inserted, and b is left unchanged.
		/// Example: a {x:2} with b {x:3, y:1} becomes {x:5, y:1}.
		/// </summary>
		public static void MergeDictionary<T>(IDictionary<T,int> a, IDictionary<T,int> b)
		{
			foreach (var kvp in b)
			{
				if (a.ContainsKey(kvp.Key))
				{
					a[kvp.Key] += kvp.Value;
				}
				else
				{
					a.Add(kvp.Key, kvp.Value);
				}
			}
		}

		/// <summary>
		/// Appends to the end of to and keeps what it already held.
		/// </summary>
		public static void CopyList<T>(List<T> from, List<T> to)
		{
			foreach (var e in from)
			{
				to.Add(e);
			}
		}

		public static void Swap<T>(ref T lhs, ref T rhs)
		{
			T temp;
			temp = lhs;
			lhs = rhs;
			rhs = temp;
		}

		public static void Swap<T>(List<T> list, int index1, int index2)
		{
			var temp = list[index1];
			list[index1] = list[index2];
			list[index2] = temp;
		}

		/// <summary>
		/// Uses an absolute tolerance of 1e-6, not one scaled to the size of the values.
		/// </summary>
		public static bool FloatEqual(float a, float b)
		{
			var significance = Math.Abs(a - b);
			const float epsilonFactor = 1E-6f;
			return significance < epsilonFactor;
		}

		/// <summary>
		/// True for the same type or a class derived from it; IsSubclassOf does not treat
		/// implemented interfaces as base types.
		/// </summary>
		public static bool IsOfType(Type type, Type baseType)
		{
			return baseType == type || type.IsSubclassOf(baseType);
		}

		/// <summary>
		/// A coroutine that must be started with StartCoroutine; it waits the given seconds, then
		/// calls the function once.
		/// </summary>
		public static IEnumerator RunAfter(float time, VoidFunction function)
		{
			yield return new WaitForSeconds(time);
			function();
		}
	}
}
