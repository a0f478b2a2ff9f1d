namespace Message
{
	/// <summary>
	/// Message ids of the gasha confirm's texts (group OutGameText).
	/// </summary>
	public enum GashaID : uint
	{
		Detail = 380001,
		Free = 380002,
		NotEnough = 380003,
		ConfirmEnough = 380004,
		ConfirmNotEnough = 380005,
	}
}
