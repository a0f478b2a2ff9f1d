/*
 * Shrinks or grows a RectTransform by scaling the size it had at setup by a rate from 0 to 1, and
 * animates the rate linearly in a coroutine. Each instance joins a static list in Start and leaves
 * it on destroy, so PlayMaskInAll can play in (toward 1) or out (toward 0) on every instance that
 * shares an id. Elapsed time is added in FixedUpdate while the coroutine samples it each frame.
 * When no animation is running, setRateActive lets Update hold the size at setRate.
 */
using System.Collections ;
using System.Collections.Generic ;
using UnityEngine ;
using UnityEngine.UI;

namespace Tiger.OutGame {
	public class ImageMaskAnime : MonoBehaviour {
		[ SerializeField ] int targetId ;
		[ SerializeField, Range( 0.0f , 1.0f ) ] float startRate ;

		public bool setRateActive ;
		[ Range( 0.0f , 1.0f ) ] public float setRate ;

		public bool isPlaying { get{ return animeCoroutine != null ; } }

		RectTransform myRect ;
		Coroutine animeCoroutine ;
		float nowRate ;
		/// <summary>
		/// Captured once in Setup, before Start's first SetRect shrinks the rect, so every rate
		/// scales the full size.
		/// </summary>
		Vector2 startRect ;
		float timeCount ;
		static List<ImageMaskAnime> maskAnimeList ;
		public static void PlayMaskInAll( bool playStateIn , int id , float setTime ) {
			if( maskAnimeList . IsNullOrEmpty () ) return;
			for( int i = 0 ; i < maskAnimeList . Count ; i++ ) {
				if( maskAnimeList [ i ] == null || maskAnimeList [ i ].targetId != id ) continue;
				if( playStateIn ) maskAnimeList [ i ].PlayIn( setTime );
				else maskAnimeList [ i ].PlayOut( setTime );
			}
		}
		public void PlayIn( float setAnimeTime = 1.0f ) {
			if( !Setup () ) return;
			gameObject.SetActive( true );
			PlayAnime( 1.0f , setAnimeTime );
		}
		public void PlayOut( float setAnimeTime = 1.0f ) {
			if( !Setup () ) return;
			gameObject.SetActive( true );
			PlayAnime( 0.0f , setAnimeTime );
		}
		/// <summary>
		/// Turning off setRateActive keeps Update from overriding the size afterwards. A stopped
		/// animation hands on its current rate, e.g. halting at 0.4 and then playing in runs from
		/// 0.4 to 1.
		/// </summary>
		public void PlayAnime( float endRate , float setAnimeTime = 1.0f ) {
			setRateActive = false;
			ResetAnime();
			animeCoroutine = StartCoroutine( Anime ( endRate , setAnimeTime ) );
		}
		IEnumerator Anime( float endRate , float setAnimeTime ) {
			if( myRect != null ) {
				float startRate = nowRate;
				timeCount = 0.0f;
				// Example: going from 0 to 1 over 2 seconds, a timeCount of 0.5 gives rate 0.25. A
				// time of 0 or less skips the loop and jumps straight to endRate.
				while( timeCount < setAnimeTime ) {
					SetRect( startRate + ( endRate - startRate ) * ( timeCount / setAnimeTime ) );
					yield return null ;
				}
				SetRect( endRate );
			}
			animeCoroutine = null;
			yield break ;
		}
		bool Setup() {
			if( myRect == null ){
				myRect = GetComponent< RectTransform >();
				startRect = myRect != null ? myRect.sizeDelta : Vector2.zero;
			}
			return myRect != null;
		}
		void SetRect( float rate ) {
			if( myRect == null ) return;
			nowRate = rate;
			Vector2 v2 = Vector2.zero;
			v2.x = startRect.x * nowRate;
			v2.y = startRect.y * nowRate;
			myRect . sizeDelta = v2;
		}
		void ResetAnime() {
			if( animeCoroutine != null ) {
				StopCoroutine( animeCoroutine );
				animeCoroutine = null;
			}
		}

		void Start () {
			if( maskAnimeList == null ) {
				maskAnimeList = new List<ImageMaskAnime>();
			}
			// Registration happens in Start, so an object that has never been active is not
			// reached by PlayMaskInAll.
			maskAnimeList.Add( this );
			if( !Setup() ) return;
			SetRect( startRate );
		}
		void OnDestroy () {
			if( maskAnimeList != null && maskAnimeList.Contains( this ) ) {
				maskAnimeList.Remove( this );
			}
		}
		void Update () {
			if( setRateActive && animeCoroutine == null ) SetRect( setRate );
		}
		void FixedUpdate () {
			if( animeCoroutine != null ) timeCount += Time.deltaTime;
		}

	}
}
