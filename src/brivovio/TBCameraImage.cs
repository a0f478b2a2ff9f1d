/*
 * Streams the device camera chosen by CameraIndex into the RawImage on the same GameObject,
 * stopping the previous stream on each Play and on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace brivovio
{
	// Shows a device camera's picture on the RawImage beside it.
	public class TBCameraImage : MonoBehaviour {
		public int CameraIndex;

		public WebCamTexture Texture { get; private set; }

		public void Play() {
			if( Texture != null ) {
				Texture.Stop();
			}
			// CameraIndex must index WebCamTexture.devices; an index outside it throws.
			Texture = new WebCamTexture( WebCamTexture.devices[ CameraIndex ].name );
			RawImage image = GetComponent<RawImage>();
			if( image != null ) {
				image.texture = Texture;
			}
			Texture.Play();
		}

		void OnDestroy() {
			if( Texture != null ) {
				Texture.Stop();
			}
		}
	}
}
