/*
 * Builds a JSON array string by hand from a material dictionary, one object per entry, using the
 * item_id and value keys that match NwoItem's fields.
 */
using System.Collections.Generic;

namespace Caltenex.WebNetwork
{
	class RequestConvert
	{
		public static string MaterialJson(Dictionary<uint, int> material)
		{
			bool _isFirst = true;
			string _materialJson = "[";
			foreach (uint key in material.Keys)
			{
				// A comma goes before every entry except the first; {5:2, 9:1} yields
				// [{"item_id":5,"value":2},{"item_id":9,"value":1}], and an empty dictionary
				// yields [].
				if (!_isFirst) { _materialJson += ","; }
				_materialJson += "{\"item_id\":" + key;
				_materialJson += ",\"value\":" + material[key] + "}";
				_isFirst = false;
			}
			_materialJson += "]";
			return _materialJson;
		}
	}
}
