/// <summary>
/// Options for the tween system: which update loop drives tweens, tween state, loop, easing path,
/// look-at and logging choices.
/// </summary>
public enum GoUpdateType
{
	Update,
	LateUpdate,
	FixedUpdate,
	TimeScaleIndependentUpdate
}


/// <summary>
/// describes the state of tween
/// </summary>
public enum GoTweenState
{
	Running,
	Paused,
	Complete,
	Destroyed
}


/// <summary>
/// Values are distinct bits, so Position | Eulers (5) selects both.
/// </summary>
[System.Flags]
public enum GoShakeType
{
	Position = 1 << 0,
	Scale = 1 << 1,
	Eulers = 1 << 2
}


public enum GoLoopType
{
	RestartFromBeginning,
	PingPong
}


public enum GoDuplicatePropertyRuleType
{
	None,
	RemoveRunningProperty,
	DontAddCurrentProperty
}


public enum GoSmoothingType
{
	Lerp,
	Slerp
}


public enum GoSplineType
{
	StraightLine,
	QuadraticBezier,
	CubicBezier,
	CatmullRom
}


public enum GoLookAtType
{
	None,
	NextPathNode,
	TargetTransform
}


public enum GoLogLevel
{
	None,
	Info,
	Warn,
	Error
}
