// Replacement for the touch/gesture input library (Gesture events and DragInfo), written from the game's calls (not the maker's code). There is no touch screen: the host raises taps and drags through RaiseTap and RaiseDrag.
using System;
using UnityEngine;

public class DragInfo { }

public class Gesture {
	public delegate void ShortTapHandler(Vector2 pos);
	public delegate void TouchDownHandler(Vector2 pos);
	public delegate void TouchUpHandler(Vector2 pos);
	public delegate void Mouse1DownHandler(Vector2 pos);
	public delegate void Mouse1UpHandler(Vector2 pos);
	public delegate void DraggingHandler(DragInfo dragInfo);
	public delegate void DraggingEndHandler(DragInfo dragInfo);

	public static event ShortTapHandler onShortTapE;
	public static event TouchDownHandler onTouchDownE;
	public static event TouchUpHandler onTouchUpE;
	public static event Mouse1DownHandler onMouse1DownE;
	public static event Mouse1UpHandler onMouse1UpE;
	public static event DraggingHandler onDraggingE;
	public static event DraggingEndHandler onDraggingEndE;

	// A finger's tap: touch-down, touch-up, then short-tap (a phone raises the touch family only).
	public static void RaiseTap(Vector2 pos) {
		Raise(onTouchDownE, h => ((TouchDownHandler)h)(pos));
		Raise(onTouchUpE, h => ((TouchUpHandler)h)(pos));
		Raise(onShortTapE, h => ((ShortTapHandler)h)(pos));
	}

	// A drag ends as the finger lifts: touch-up where it stops.
	public static void RaiseDrag(Vector2 pos, Vector2 delta) {
		DragInfo info = new DragInfo();
		Raise(onDraggingE, h => ((DraggingHandler)h)(info));
		Raise(onDraggingEndE, h => ((DraggingEndHandler)h)(info));
		Raise(onTouchUpE, h => ((TouchUpHandler)h)(new Vector2(pos.x + delta.x, pos.y + delta.y)));
	}

	// Handlers that subscribe or unsubscribe meanwhile do not disturb the list being called; an
	// exception ends that event's call and is logged, as the engine logs a failing frame.
	static void Raise(Delegate handlers, Action<Delegate> call) {
		if (handlers == null)
			return;
		try {
			foreach (Delegate h in handlers.GetInvocationList())
				call(h);
		} catch (Exception e) {
			Debug.LogError(e);
		}
	}
}
