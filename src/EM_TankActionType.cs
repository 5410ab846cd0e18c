/// <summary>
/// Steering input passed to CTankManager.InputDirection; NULL stops the tank.
/// </summary>
public enum EM_TankActionType
{
    EM_TankType_NULL = -1,
    EM_TankType_Inpute_Right = 0,
    EM_TankType_Inpute_Down = 1,
    EM_TankType_Inpute_Left = 2,
    EM_TankType_Inpute_Up = 3,
}
