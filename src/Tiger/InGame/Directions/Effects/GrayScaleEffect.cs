/*
 * Drives the _Rate float of the RawImage's material: targetRate when the core phase starts,
 * falling linearly to 0 across the fade, and 0 while off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.Directions.Effects
{
	public class GrayScaleEffect : DirectionEffect
	{
		#region 操作対象

		/// <summary> 操作対象のImage </summary>
		[Tooltip( "UI/UI-TextureMask.shaderを割り当てられているマテリアルを持ったImage" )]
		[SerializeField]
		private RawImage applyTo;
		/// <summary> 操作対象マテリアル (TextureMaskを適応したマテリアルを想定しています.) </summary>
		private Material applyMaterial;
		/// <summary> グレースケール率プロパティ名 </summary>
		private const string RatePropertyName = "_Rate";

		#endregion

		/// <summary> グレースケール率 </summary>
		[Tooltip( "グレースケール率" )]
		[Range( 0f, 1f )]
		public float targetRate = 1.0f;


		#region overrideメソッド

		protected override void OnStart()
		{
			if ( null == applyTo )
			{

			}

			applyMaterial = applyTo.material;
			// If the material has no _Rate property, applyMaterial is set to null and every
			// ApplyGrayScale call does nothing.
			if ( false == applyMaterial.HasProperty( RatePropertyName ) )
			{
				applyMaterial = null;
			}
		}

		protected override void TurnDown()
		{
			ApplyGrayScale( 0f );
		}

		protected override void TurnUp()
		{
			ApplyGrayScale( targetRate );
		}

		protected override void OnUpdate ( float progress )
		{
			// For example, targetRate 1 at progress 0.25 gives 0.75.
			ApplyGrayScale( ( 1f - progress ) * targetRate );
		}

		#endregion


		/// <summary> グレースケール率を適応させます </summary>
		private void ApplyGrayScale( float rate )
		{
			if ( null == applyMaterial ) return;

			applyMaterial.SetFloat( RatePropertyName, rate );
		}
	}
}
