/// <summary>
/// Enumerates the three mouse phases a handler can react to: press, drag and release.
/// </summary>
public enum EventType
{
	OnMouseDown,
	OnMouseDrag,
	OnMouseUp
}
