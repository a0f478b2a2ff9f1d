/*
 * Fades a RawImage from its current colour to a target colour, running the fade coroutine through
 * a UniRx subscription. Time is advanced in FixedUpdate, not inside the coroutine. The object is
 * shown during a fade and hidden afterwards when the target alpha is 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;

namespace Tiger.OutGame
{
	public class TalkFade : MonoBehaviour
	{
		private RawImage image;
		private Color colorAfterChange;

		System.IDisposable coroutineBuff;
		private float fadeTimeCount;

		/// <summary>
		/// Any running fade first jumps to its target colour. A negative time stops there. The flag
		/// keeps coroutineBuff null if the subscription has already completed before Subscribe
		/// returns.
		/// </summary>
		public void PlayFade( float fadeTime, Color setColor )
		{
			// 初回生成時などの処理対策
			if( image == null )
			{
				image = gameObject.GetComponent<RawImage>();
				if( image == null )
				{
					return;
				}
			}

			Skip();

			if( fadeTime < 0 )
			{
				return;
			}

			colorAfterChange = setColor;

			bool finished = false;
			System.IDisposable subscription = Observable.FromCoroutine( (_) => FadeCoroutine( fadeTime, image.color, setColor ) ).Subscribe( _ => { finished = true; coroutineBuff = null; } ).AddTo( this );
			if( !finished )
			{
				coroutineBuff = subscription;
			}
		}
		
		/// <summary>
		/// Cancels the running fade, sets the target colour at once, and hides the object when the
		/// target alpha is 0.
		/// </summary>
		public void Skip()
		{
			if( image != null && coroutineBuff != null )
			{
				coroutineBuff.Dispose();
				coroutineBuff = null;

				image.color = colorAfterChange;
				this.gameObject.SetActive( ( colorAfterChange.a > 0 ) );
			}
		}

		public void SetColor( Color setColor )
		{
			if( image != null )
			{
				image.color = setColor;
			}
		}

		public bool IsPlaying()
		{
			return ( coroutineBuff != null );
		}

		private IEnumerator FadeCoroutine( float fadeTime, Color baseColor, Color setColor )
		{
			if( image == null )
			{
				yield break;
			}

			fadeTimeCount = 0;
			this.gameObject.SetActive( true );

			while( fadeTimeCount < fadeTime )
			{
				// For example, with fadeTime 2 and fadeTimeCount 1, rate is 0.5 and the colour
				// lies halfway between the start and the target.
				float rate = fadeTimeCount / fadeTime;
				rate = ( rate < 1.0f ) ? rate : 1.0f;

				image.color = baseColor + ( setColor - baseColor ) * rate;
				yield return null;
			}

			image.color = setColor;
			this.gameObject.SetActive( ( setColor.a > 0 ) );
		}

	    void FixedUpdate()
		{
			if( coroutineBuff != null )
			{
				fadeTimeCount += Time.deltaTime;
			}
		}

	}	// class TalkFade

}	// namespace Tiger.OutGame
