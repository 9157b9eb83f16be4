/*
 * As a struct this is copied by value, so changes made to a copy never reach the stored touch.
 */
using UnityEngine;

namespace landetor
{
    // Wraps information about touches/simulated touches
    public struct SPTouch
    {
        public int fingerId;

        public Vector2 position;
        public Vector2 startPosition;
        public Vector2 delta;

        public TouchPhase phase;
    }
}
