/// <summary>
/// Called when a button fires.
/// </summary>
public delegate void UIButtonResponse();
