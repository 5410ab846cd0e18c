/// <summary>
/// Parameterless notification, e.g. DestoryThinTimed.DestoryCallback.
/// </summary>
public delegate void Callback();
