/// <summary>
/// The states of a piece's state machine in NewMovement.
/// </summary>
public enum State {
	Init,
	Idle,
	Walk,
	Return,
	Death,
	Attack,
	FinishAttack,
	Stopped
}
