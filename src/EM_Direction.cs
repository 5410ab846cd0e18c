/// <summary>
/// Direction codes as in Constants.GetDirectionByInt; None is "no direction".
/// </summary>
public enum EM_Direction
{
    EM_Direction_None = -1,
    EM_Direction_Right = 0,
    EM_Direction_Down = 1,
    EM_Direction_Left = 2,
    EM_Direction_Up = 3,
}
