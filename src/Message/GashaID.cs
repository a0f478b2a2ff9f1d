namespace Message
{
	/// <summary>
	/// Message ids of the gasha screens. The ids are not known; 0 gives an empty text.
	/// </summary>
	public enum GashaID : uint
	{
		Detail = 0,
		Free = 0,
		NotEnough = 0,
		ConfirmEnough = 0,
		ConfirmNotEnough = 0,
	}
}
