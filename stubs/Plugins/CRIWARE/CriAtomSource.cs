// Stand-in for CRIWARE ADX2's CriAtomSource: plays a cue of its cue sheet on the engine's clock.
// The status goes Playing -> PlayEnd once the cue's length has run (never for a loop), Stop on
// Stop(), Error when the cue sheet or the cue is not loaded. No sound is made.
using UnityEngine;

public class CriAtomSource : MonoBehaviour
{
	public enum Status
	{
		Stop,
		Playing,
		PlayEnd,
		Error
	}

	public string cueSheet;
	public bool use3dPositioning = true;
	public bool loop;
	public float volume = 1f;

	Status _status = Status.Stop;
	float length;
	float elapsed;
	bool paused;

	public Status status
	{
		get { return _status; }
	}

	public void Play(int cueId)
	{
		var sheet = CriAtom.GetCueSheet(cueSheet);
		Begin(sheet != null ? sheet.Find(cueId) : null, cueId.ToString());
	}

	public void Play(string cueName)
	{
		var sheet = CriAtom.GetCueSheet(cueSheet);
		Begin(sheet != null ? sheet.Find(cueName) : null, cueName);
	}

	public void Stop()
	{
		_status = Status.Stop;
		paused = false;
	}

	public void Pause(bool sw)
	{
		paused = sw;
	}

	void Begin(CriAtom.Cue cue, string label)
	{
		paused = false;
		elapsed = 0f;
		if (cue == null)
		{
			Debug.LogWarning("[CRIWARE] cue not found: " + cueSheet + "/" + label);
			_status = Status.Error;
			return;
		}
		length = cue.length;
		_status = Status.Playing;
	}

	void Update()
	{
		if (_status != Status.Playing || paused)
			return;
		elapsed += Time.deltaTime;
		if (!loop && length > 0f && elapsed >= length)
		{
			_status = Status.PlayEnd;
		}
	}
}
