namespace Battle
{
	/// <summary>
	/// Values run 0 to 4 by order, with MULTI_BOT last at 4.
	/// </summary>
	public enum BattleType {
		SINGLE,
		MULTI,
        PVP,
        CHECK_POINT,
        MULTI_BOT,
        // A normal battle (a quest fought alone), the mode whose clock the pause dialogs stop.
        NORMAL = SINGLE,
	}
}
