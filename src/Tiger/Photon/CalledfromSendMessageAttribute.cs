using System;
using UnityEngine;


namespace Tiger.Photon
{
	/// <summary>
	/// Sendmessageで送ることのできるメソッド
	/// </summary>
	[AttributeUsage( AttributeTargets.Method )]
	public class CalledfromSendMessageAttribute : Attribute
	{
	}
}
