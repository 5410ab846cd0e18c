using UnityEngine;

public partial class BattleScene
{
    /// <summary>
    /// Called by OnSceneUpdate each frame. PVE and endless battles refill enemies through the
    /// onDead timers, so this does nothing here; PVPScene and TopboardScene override it.
    /// </summary>
    protected virtual void Update2RefreshTank()
    {
    }
}
