/// <summary>
/// 锚点类型
/// </summary>
public enum AnchorType
{
    /// <summary>
    /// Values count up from 0 in this order, so BottomLeft is 0 and TopLeft is 8.
    /// </summary>
    BottomLeft,
    BottomRight,
    TopRight,
    Center,
    Left,
    Top,
    Bottom,
    Right,
    TopLeft,
}
