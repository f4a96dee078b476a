// Stand-in for UnityEngine: Input. A desktop player with no device attached: nothing is pressed and there are no touches, except what a test or the host presses through PressKey and Click (each takes effect in the first frame that reads the input afterwards).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		const int Pending = int.MinValue;

		static readonly Dictionary<KeyCode, int> keyFrames = new Dictionary<KeyCode, int>();
		static int clickFrame = -10;

		public static Vector3 mousePosition { get; private set; }

		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}

		// A new game (EngineLoop.Reset) counts its frames from the start again: no key nor click of the last one stays.
		internal static void Reset()
		{
			keyFrames.Clear();
			clickFrame = -10;
		}

		public static void PressKey(KeyCode key)
		{
			keyFrames[key] = Pending;
		}

		public static void Click(Vector2 position)
		{
			mousePosition = new Vector3(position.x, position.y, 0f);
			clickFrame = Pending;
		}

		static int FrameOf(int frame)
		{
			return frame == Pending ? Time.frameCount : frame;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			if (!keyFrames.TryGetValue(key, out frame))
			{
				return false;
			}
			keyFrames[key] = FrameOf(frame);
			return keyFrames[key] == Time.frameCount;
		}

		public static bool GetMouseButtonDown(int button)
		{
			if (button != 0)
			{
				return false;
			}
			clickFrame = FrameOf(clickFrame);
			return clickFrame == Time.frameCount;
		}

		public static bool GetMouseButton(int button)
		{
			return GetMouseButtonDown(button);
		}

		// A click is a press in the first frame that reads it and its release in the frame after.
		public static bool GetMouseButtonUp(int button)
		{
			if (button != 0)
			{
				return false;
			}
			clickFrame = FrameOf(clickFrame);
			return clickFrame + 1 == Time.frameCount;
		}
	}
}
