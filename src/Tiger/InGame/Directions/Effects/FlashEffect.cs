/*
 * Shows the attached Image at full alpha when the core phase starts, then lowers alpha from 1 to 0
 * across the fade phase. The image is hidden at startup and after the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.Directions.Effects
{
	[RequireComponent( typeof( Image ) )]
	public class FlashEffect : DirectionEffect
	{
		private Image image;


		public FlashEffect() { }


		protected override void OnStart()
		{
			image = GetComponent<Image>();
		}

		protected override void TurnDown()
		{
			if ( null != image )
			{
				image.gameObject.SetActive( false );
			}
		}

		protected override void TurnUp()
		{
			if ( null != image )
			{
				image.gameObject.SetActive( true );
				// Resets alpha to 1, since a previous fade left it near 0.
				OnUpdate( 0f );
			}
		}

		protected override void OnUpdate ( float progress )
		{
			var color = image.color;
			color.a = 1f - progress;
			image.color = color;
		}
	}
}
