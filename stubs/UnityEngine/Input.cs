// The engine stand-in: touch input, set each frame by the host loop (Host.SetTouches).
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static Touch[] current = new Touch[0];

		public static int touchCount { get { return current.Length; } }
		public static Touch GetTouch(int index) { return current[index]; }
	}
}
