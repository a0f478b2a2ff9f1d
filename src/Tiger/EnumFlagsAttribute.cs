/*
 * Marker attribute for enum types and fields, deriving from Unity's PropertyAttribute and
 * declaring no members.
 */
using System;
using UnityEngine;

namespace Tiger
{
	[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field)]
	public sealed class EnumFlagsAttribute : PropertyAttribute
	{
	}
}
