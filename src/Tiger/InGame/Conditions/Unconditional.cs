/*
 * A shared condition that matches in every case, created on first read of Instance and reused
 * afterwards.
 */
using System;

namespace Tiger.InGame.Conditions
{
	/// <summary>
	/// 条件を持たない条件
	/// </summary>
	public class Unconditional : ICondition, IDisposable
	{
		private Unconditional() { }

		private static Unconditional instance = null;
		public static Unconditional Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new Unconditional();
				}
				return instance;
			}
		}

		public bool IsMatch() => true;

		/// <summary>
		/// Empty, so disposing the shared instance leaves it usable.
		/// </summary>
		public void Dispose() { }
	}
}
