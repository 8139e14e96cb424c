/// <summary>
/// A side of a contact. None matches every side.
/// </summary>
public enum DeadSide
{
    None,
    Left,
    Right,
    Top,
    Bottom
}
