/*
 * Serializable result record with stage points, drop points and a campaign flag.
 */
using System;

namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoEventresult
	{

		public int stage_point;

		public int drop_point;

		public bool is_campaign;
	}
}
