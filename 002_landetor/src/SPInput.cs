using UnityEngine;

// Unified touch and mouse input
namespace landetor
{
	/// <summary>
	/// Merges touches and the left mouse button into one fixed array of at most 10 touches per
	/// frame.
	/// </summary>
	public static class SPInput
	{
		public static int touchCount;
		public static int oldTouchCount;

		/// <summary>
		/// SPTouch is copied by value here, so old entries keep the previous frame's data after
		/// touches are reset.
		/// </summary>
		private static readonly SPTouch[] oldTouchPositions = new SPTouch[10];
		public static readonly SPTouch[] touches = new SPTouch[10];

		public static void Update()
		{
			UpdateTouches();
		}

		private static void AddTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			// Touches beyond the tenth are dropped.
			if (touchCount >= touches.Length)
				return;

			touches[touchCount].fingerId = fingerId;
			touches[touchCount].position = position;
			touches[touchCount].delta = Vector2.zero;
			touches[touchCount].phase = phase;
			touches[touchCount].startPosition = position;
			touchCount++;
		}

		private static void ResetTouchPosition(int i)
		{
			touches[i].fingerId = 0;
			touches[i].position = Vector2.zero;
			touches[i].delta = Vector2.zero;
			touches[i].phase = TouchPhase.Ended;
			touches[i].startPosition = Vector2.zero;
		}
		
		private static void UpdateTouches()
		{
			// Copy touches to old positions and reset touches
			for ( int i = 0; i < touchCount; i++ )
			{
				oldTouchPositions[i] = touches[i];
				ResetTouchPosition(i);
			}

			oldTouchCount = touchCount;
			touchCount = 0;

			// Fetch touches
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch unityTouch = Input.GetTouch(i);
				AddTouch(unityTouch.fingerId, unityTouch.position, unityTouch.phase);
			}

			// Fetch mouse input as touch input assuming 'next' touch is not already registered
			if ( Input.touchCount == 0 )
			{
				if ( Input.GetMouseButtonDown(0) )
					AddTouch(-1, Input.mousePosition, TouchPhase.Began);
				else if ( Input.GetMouseButton(0) )
					AddTouch(-1, Input.mousePosition, TouchPhase.Moved);
				else if ( Input.GetMouseButtonUp(0) )
					AddTouch(-1, Input.mousePosition, TouchPhase.Ended);

				// With no real touches only one mouse touch can be added, so this merge branch
				// cannot run as written.
				if ( touchCount == 2 )
				{
					// Because of two input systems messing with each other, the 2D character controller can
					// initiate a whole new input when mouse cursor wanders slightly while using touch input.
					// Because of this we need to merge new touches that are too close together.
					if ( (touches[0].position - touches[1].position).magnitude < 60f )
					{
						touches[0].position += (touches[0].position - touches[1].position) / 2f;
						touchCount = 1;
						ResetTouchPosition(1);
					}
				}
			}

			// Determine deltas for touches
			for ( int i = 0; i < touchCount; i++ )
			{
				for ( int k = 0; k < oldTouchCount; k++ )
				{
					if ( touches[i].fingerId == oldTouchPositions[k].fingerId )
					{
						touches[i].startPosition = oldTouchPositions[k].startPosition;
						touches[i].delta = touches[i].position - oldTouchPositions[k].position;
						break;
					}
				}
			}
		}
	}
}
