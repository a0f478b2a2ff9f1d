/*
 * Holds a URL, an application code and key, and a wait time, defaulting to empty strings and zero.
 */
using System;
using Caltenex.WebNetwork;

namespace Tiger
{
	namespace OutGame
	{
        public class ChatInfo
        {
			public string evdevan_url = String.Empty;
			public string application_code = String.Empty;
			public string application_key = String.Empty;
			public uint wait_time = 0;
        }
    }
}
