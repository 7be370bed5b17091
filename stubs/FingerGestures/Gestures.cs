// Stand-in for FingerGestures: the gesture objects a host fills and dispatches through the game's gesture signals.
using UnityEngine;

// One end phase: the two views name it Completed and Finished.
public enum ContinuousGesturePhase { None, Started, Updated, Completed, Cancelled, Finished = Completed }

public class DragGesture
{
    public ContinuousGesturePhase Phase { get; set; }
    public Vector2 Position { get; set; }
    public Vector2 DeltaMove { get; set; }
}

public class PinchGesture
{
    public ContinuousGesturePhase Phase { get; set; }
    public float Delta { get; set; }
}

public class TapGesture
{
    public Vector2 Position { get; set; }
}
