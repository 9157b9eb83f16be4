// Stand-in for the Unity engine: not Unity's code.
namespace UnityEngine { public static class Placeholder { } }
