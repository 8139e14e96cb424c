/// <summary>
/// Every state below Dead is an active one; PlayerController compares states with &lt; and &gt;=.
/// </summary>
public enum PlayerState
{
    Idle,
    Walking,
    Jumping,
    MiniMode,
    Dead,
    Pause,
    Win,
    WaitNew
}
