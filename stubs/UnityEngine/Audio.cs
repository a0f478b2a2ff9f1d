// Stand-in for UnityEngine.AudioSource and AudioClip: holders; no sound is played.
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
	}
}
