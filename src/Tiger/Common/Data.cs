using UnityEngine;
using Tiger.OutGame;

namespace Tiger.Common
{
	/// <summary>
	/// Holder of the game's shared state, kept on the global object for the whole session.
	/// </summary>
	public class Data : MonoBehaviour
	{
		public static Data Instance { get; private set; }

		public NetworkData network_data;

		public LocalSaveData local_save;

		public PlayerStatus player;

		public InGame.BattleData BattleData;

		public StageSelectRecord StageSelect;

		public ResultData ResultData;

		public MultiRoomSettings MultiSettings;

		public MultiMatchingEventRecorder MultiEvent;

		/// <summary>
		/// Parent of the models that outlive a scene (result screen tanks and stage pieces).
		/// </summary>
		public GameObject ModelHolder;

		void Awake()
		{
			if (Instance != null)
			{
				Destroy(this);
				return;
			}
			Instance = this;

			network_data = new NetworkData();
			local_save = new LocalSaveData();
			BattleData = new InGame.BattleData();
			StageSelect = new StageSelectRecord();
			ResultData = new ResultData();
			MultiSettings = new MultiRoomSettings();
			MultiEvent = new MultiMatchingEventRecorder();

			ModelHolder = new GameObject("ModelHolder");
			ModelHolder.transform.SetParent(transform, false);

			// Made last: its level table lookups read the DB.
			player = new PlayerStatus();
		}

		void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
