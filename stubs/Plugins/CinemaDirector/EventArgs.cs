// Stand-in for Cinema Director's event arguments, named by the handlers in src/CinemaDirector.
using System;

namespace CinemaDirector
{
	public class CutsceneEventArgs : EventArgs
	{
	}

	public class ShotEventArgs : EventArgs
	{
	}
}
