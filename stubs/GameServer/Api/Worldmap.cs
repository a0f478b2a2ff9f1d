// Stand-in for the game server's worldmap/* actions.
namespace GameServer
{
	static class WorldmapApi
	{
		// The schoolship shown over the town belongs to an event; the stand-in runs none, so the map
		// shows no schoolship (resource id 0).
		[Route("worldmap/information")]
		static void Information(Call call)
		{
			call.Put("replace", "schoolship_resource_id", 0u);
		}
	}
}
