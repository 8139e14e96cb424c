using UnityEngine;

public class MovingEnemy : MonoBehaviour {
    #region public proprties
    public int Score;
    public bool IsReborn;
    /// <summary>
    /// The side whose contact kills the player; for a magic door, the side it is entered from.
    /// </summary>
    public DeadSide CollisionSide;
    /// <summary>
    /// The side on which the player kills this enemy.
    /// </summary>
    public DeadSide KillSide;
    #endregion

    public DeadSide GetCollisionSide()
    {
        return CollisionSide;
    }
    public DeadSide GetDeadSide()
    {
        return KillSide;
    }
}
