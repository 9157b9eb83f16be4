/*
 * Serializable description of a screen highlight: position, size, anchors, falloff, starting scale
 * and offsets for an input blocker.
 */
using System;
using UnityEngine;

namespace landetor.GameLogic
{
	[Serializable]
	public class Highlight
	{
		public Vector2 position;
		public Vector2 size;
		public Vector2 anchors = new Vector2(0.5f, 0.5f);
		public StartScale startScale;
		public Falloff falloff;
		public Vector2 inputBlockerOffsetMin = new Vector2(0f, 0f);
		public Vector2 inputBlockerOffsetMax = new Vector2(0f, 0f);

		/// <summary>
		/// The copy carries only falloff, position, size and startScale. Anchors and the blocker
		/// offsets take their field defaults ((0.5, 0.5) and zero).
		/// </summary>
		public Highlight Copy()
		{
			return new Highlight()
			{
				falloff = falloff,
				position = position,
				size = size,
				startScale = startScale,
			};
		}

		#region Enums

		public enum Falloff
		{
			Normal,
			Narrow,
			Wide
		}

		public enum StartScale
		{
			None,
			Small,
			Medium,
			Large
		}
		#endregion
	}
}
