using UnityEngine;

namespace Tiger.OutGame
{
	/// <summary>
	/// The raid BP gauge of the header, which HeaderControl shows in place of the stamina gauge.
	/// </summary>
	public class RaidBPDisplayControl : MonoBehaviour
	{
	}
}
