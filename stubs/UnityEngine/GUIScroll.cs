// Stand-in for the Unity engine: OnGUI scroll views and GUI coordinates. Nothing is clipped or scrolled:
// the labels inside a scroll view count as on screen, and GUI space is screen space.
using System;

namespace UnityEngine
{
	public static partial class GUI
	{
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }

		public class ScrollViewScope : IDisposable
		{
			public Vector2 scrollPosition { get; set; }
			public ScrollViewScope(Rect position, Vector2 scrollPosition, Rect viewRect) { this.scrollPosition = BeginScrollView(position, scrollPosition, viewRect); }
			public void Dispose() { EndScrollView(); }
		}
	}

	public static class GUIUtility
	{
		public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) { return screenPoint; }
	}
}
