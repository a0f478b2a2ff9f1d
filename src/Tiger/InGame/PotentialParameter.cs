/*
 * Stores the flat and rate bonuses that effects add to an actor's parameters, plus per-attribute
 * damage rates and per-bad-status resistances. The arrays are sized at construction from the DB's
 * attribute type and bad status definition counts. Clear zeroes every value in place and keeps the
 * arrays. The array setters store the given reference, so a caller that assigns an array shares it
 * with this object.
 */
namespace Tiger.InGame {
	/// <summary>
	/// 効果によって加算されるパラメータを保持します。
	/// </summary>
	[System.Serializable]
	public class PotentialParameter : IPotentialParameter
	{
		private int attack = 0;
		private int defense = 0;
		private int reload = 0;
		private int accuracy = 0;
		private int evasion = 0;
		private int criticalRate = 0;
		private int blockRate = 0;

		private brivovio.TBFixedDecimal attackScale = 0;
		private brivovio.TBFixedDecimal defenseScale = 0;
		private brivovio.TBFixedDecimal reloadScale = 0;

		/// <summary>
		/// Indexed directly by attribute uid; see GetVsAttributeDamageRateAdd.
		/// </summary>
		private brivovio.TBFixedDecimal[] damageScaleByAttributes;
		private brivovio.TBFixedDecimal[] resistScaleByAttributes;
		private int[] resistBadStatusRate;

		public PotentialParameter ()
		{
			// The DB must be loaded before construction, since the array sizes come from its
			// tables.
			this.damageScaleByAttributes = new brivovio.TBFixedDecimal[DBaccessor.DB.Instance.AttributeType.GetSize()];
			this.resistScaleByAttributes = new brivovio.TBFixedDecimal[DBaccessor.DB.Instance.AttributeType.GetSize()];
			this.resistBadStatusRate = new int[DBaccessor.DB.Instance.BadStatusEffectDef.GetSize()];
			// Clear runs last so every element of the new arrays starts at Zero.
			Clear();
		}

		#region IPotentialParameter
		public int AttackAdd {
			set{ this.attack = value; }
			get{ return this.attack; }
		}
		public int DefenseAdd {
			set{ this.defense = value; }
			get{ return this.defense; }
		}
		public int ReloadAdd {
			set{ this.reload = value; }
			get{ return this.reload; }
		}
		public int AccuracyAdd {
			set{ this.accuracy = value; }
			get{ return this.accuracy; }
		}
		public int EvasionAdd {
			set{ this.evasion = value; }
			get{ return this.evasion; }
		}
		public brivovio.TBFixedDecimal AttackRateAdd {
			set{ this.attackScale = value; }
			get{ return this.attackScale; }
		}
		public brivovio.TBFixedDecimal DefenseRateAdd {
			set{ this.defenseScale = value; }
			get{ return this.defenseScale; }
		}
		public brivovio.TBFixedDecimal ReloadRateAdd {
			set{ this.reloadScale = value; }
			get{ return this.reloadScale; }
		}
		public int CriticalRateAdd {
			set{ this.criticalRate = value; }
			get{ return this.criticalRate; }
		}
		public int BlockRateAdd {
			set{ this.blockRate = value; }
			get{ return this.blockRate; }
		}
		public brivovio.TBFixedDecimal[] VsAttributeDamageRateAdd {
			// Assigning replaces the whole array; Clear skips a null array, but the per-attribute
			// getters below then fail.
			set{ this.damageScaleByAttributes = value; }
			get{ return this.damageScaleByAttributes; }
		}
		public brivovio.TBFixedDecimal[] VsAttributeDamageRateSub {
			set{ this.resistScaleByAttributes = value; }
			get{ return this.resistScaleByAttributes; }
		}
		public int[] ResistBadStatusRateAdd
		{
			set { this.resistBadStatusRate = value; }
			get { return this.resistBadStatusRate; }
		}
		#endregion


		public void Clear()
		{
			this.attack = 0;
			this.defense = 0;
			this.reload = 0;
			this.accuracy = 0;
			this.evasion = 0;
			this.criticalRate = 0;
			this.blockRate = 0;
			this.attackScale = 0;
			this.defenseScale = 0;
			this.reloadScale = 0;

			// The null checks let Clear run even after a setter has replaced an array with null.
			if( this.damageScaleByAttributes != null ) {
				for( int i=0; i<this.damageScaleByAttributes.Length; i++ ) {
					this.damageScaleByAttributes[i] = brivovio.TBFixedDecimal.Zero;
				}
			}
			if( this.resistScaleByAttributes != null ) {
				for( int i=0; i<this.resistScaleByAttributes.Length; i++ ) {
					this.resistScaleByAttributes[i] = brivovio.TBFixedDecimal.Zero;
				}
			}
			if ( this.resistBadStatusRate != null ) {
				for ( int i = 0; i < this.resistBadStatusRate.Length; i++ ) {
					this.resistBadStatusRate[i] = 0;
				}
			}
		}

		#region 属性ごとの値の取得
		public brivovio.TBFixedDecimal GetVsAttributeDamageRateAdd(uint attributeUid)
		{
			// The uid is used as the index as it is, so it must be below the attribute type count
			// read at construction; a larger uid throws IndexOutOfRangeException.
			return this.VsAttributeDamageRateAdd[attributeUid];
		}

		public brivovio.TBFixedDecimal GetVsAttributeDamageRateSub(uint attributeUid)
		{
			return this.VsAttributeDamageRateSub[attributeUid];
		}
		#endregion
	}
}
