/*
 * Declares TouguAcquisitionStageType, whose single value Field is zero.
 */
namespace Tiger.Definition
{
	public enum TouguAcquisitionStageType
	{
		Field,
	}
}
