/*
 * Fills one multiplayer list banner from either a stage or an open room, then passes button
 * presses to whichever callback the last setup supplied. SetStage and SetRoom each overwrite
 * eventId and stageId, set one of the two push callbacks and clear the other, so OnPush only calls
 * the one that matches the most recent setup. Both look up the attribute icon, index text and
 * title in the DB by stageId and load images through ImageCache. Every serialized field is
 * null-checked before use, so any of them may be left unassigned in a prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using DBaccessor;
using Message;
using Caltenex.WebNetwork;
using CommonKeyValue = DBaccessor.CommonKeyValue_accessor;

namespace Tiger.OutGame
{
	public class MultiMainStageBanner : MonoBehaviour
	{
		[SerializeField]
		private CardIconControl cardIcon = null;
		[SerializeField]
		private Image baseImage = null;
		[SerializeField]
		private Image attributeIcon = null;
		[SerializeField]
		private Text levelText = null;
		[SerializeField]
		private Text titleText = null;
		[SerializeField]
		private GameObject clearObj = null;
		[SerializeField]
		private GameObject newObj = null;
		[SerializeField]
		// コスト表記用のアイコン
		private Image costIcon = null;
		[SerializeField]
		// コスト数値
		private Text costText = null;
		[SerializeField]
		// マルチではレベルを色と表記で切り替えているが，共用のため元の表記として用いる
		private Text levelNumText = null;
		[SerializeField]
		private GameObject[] playLimitNumObj = null;
		[SerializeField]
		private Text playLimitNumText = null;
		[SerializeField]
		private GameObject lockObj = null;
		[SerializeField]
		private Text hostNameText = null;
		[SerializeField]
		private Text commentText = null;
		[SerializeField]
		// ランク制限LV
		private Text levelLimitText=null;
		[SerializeField]
		// ランク制限
		private GameObject levelLimitObj=null;
		
		[SerializeField]
		private ButtonAdapter stageButton = null;
		[SerializeField]
		private Image fastImage = null;
		/// <summary>
		/// These ids are written only after validation passes in SetStage or SetRoom, so a rejected
		/// call leaves the previous ids and callbacks in place.
		/// </summary>
		public uint eventId { get; protected set; }
		public uint stageId { get; protected set; }

		/// <summary>
		/// Only SetRoom writes this; SetStage leaves the old value but clears the room callback, so
		/// the stale room is never passed on.
		/// </summary>
		public NwoRoom roomData { get; protected set; }
		
		private MultiMainControl.PushStage pushStageAction = null;
		private MultiMainControl.PushRoom pushRoomAction = null;
		/// <summary>
		/// Rejects a zero event id, a null stage or a zero stage id before changing any state.
		/// Unlike SetRoom, it shows the boss image in baseImage and leaves cardIcon and lockObj
		/// untouched.
		/// </summary>
		public void SetStage( uint setEventId, NwoStage setStageData, MultiMainControl.PushStage setPushStageAction )
		{
			// 不正な設定
			if( setEventId == 0 || setStageData == null || setStageData.stage_id == 0)
			{
				return;
			}
			this.eventId = setEventId;
			this.stageId = setStageData.stage_id;
			this.pushStageAction = setPushStageAction;
			this.pushRoomAction = null;
			
			// SetStage
			this.SetImage( this.baseImage, DB.Instance.StageInfo.bossImage( this.stageId ) );
			uint attributeId = DB.Instance.StageInfo.attribute( this.stageId );
			this.SetImage( this.attributeIcon, DB.Instance.AttributeType.icon( attributeId ) );
			this.SetMessage( this.levelText, DB.Instance.StageInfo.indexMsg( this.stageId ) );
			this.SetMessage( this.titleText, DB.Instance.StageInfo.title( this.stageId ) );
			// マルチ独自部分
			if( this.clearObj != null )
			{
				 this.clearObj.SetActive( setStageData.is_cleared );
			}
			if( this.newObj != null )
			{
				 this.newObj.SetActive( setStageData.is_new );
			}
			//　入場可能な数をここから取ることとする
			if( this.costText != null )
			{
				this.costText.text = DB.Instance.StageInfo.costStamina( this.stageId ).ToString();
			}
			if( this.levelNumText != null )
			{
				this.levelNumText.text = DB.Instance.StageInfo.recommendedLevel( this.stageId ).ToString();
			}
			if( this.playLimitNumText != null )
			{
				// 端末にわたっている前提なためか無制限も含めて-1として扱う
				this.playLimitNumText.text = setStageData.remain_times.ToString();
			}
			// A negative remain_times hides the remaining-count objects, and 0 or more shows them;
			// for example -1 hides them and 3 shows them.
			bool playLimitVisible = 0 <= setStageData.remain_times;
			if( this.playLimitNumObj != null )
			{
				for( int index = 0; index < this.playLimitNumObj.Length; index++ )
				{
					if( this.playLimitNumObj[ index ] == null )
					{
						return;
					}
					this.playLimitNumObj[ index ].SetActive( playLimitVisible );
				}
			}
			// 残数が０なら進入禁止
			bool enterEnabled = 0 != setStageData.remain_times;
			// 消費アイテム
			if( DB.Instance.StageInfo.costType( this.stageId ) != 0 )
			{
				// costIcon changes only for a nonzero cost type and an item whose mini icon id is
				// nonzero; otherwise it keeps whatever sprite it already had.
				if( this.costIcon != null )
				{
					uint costItem = DB.Instance.StageInfo.costItem( this.stageId );
					uint itemIcon = DB.Instance.ItemInfo.mini_icon( costItem );
					if( itemIcon != 0 )
					{
						ImageCache.SubscribeToImage( this.costIcon, itemIcon );
					}
				}
			}
			if( this.stageButton != null )
			{
				// The button is disabled only when remain_times is exactly 0; -1 and any positive
				// count leave it pressable.
				this.stageButton.interactable = enterEnabled;
			}
			if( this.hostNameText != null )
			{
				// Stage banners have no host, comment or rank limit, so the room-only fields are
				// blanked or hidden here in case this banner last showed a room.
				this.hostNameText.text = null;
			}
			if (this.commentText != null)
			{
				this.commentText.gameObject.SetActive(false);
			}
			if( this.levelLimitObj != null )
			{
				this.levelLimitObj.SetActive(false);
			}
			// とりあえず常に表示しない
			if( this.fastImage != null )
			{
				this.fastImage.gameObject.SetActive(false);				
			}
			
		}
			
		/// <summary>
		/// Rejects a null room or a zero event or stage id. It builds the leader card for the icon
		/// from the room's uid, level and luck, and takes the stage texts from the room's stage id,
		/// but it does not set the boss image.
		/// </summary>
		public void SetRoom( NwoRoom setRoom, MultiMainControl.PushRoom setPushRoomAction )
		{
			// 不正な設定
			if( setRoom == null || setRoom.event_id == 0 || setRoom.stage_id == 0)
			{
				return;
			}
			this.roomData = setRoom;
			this.eventId = setRoom.event_id;
			this.stageId = setRoom.stage_id;
			this.pushStageAction = null;
			this.pushRoomAction = setPushRoomAction;
			
			// SetRoom
			if( this.cardIcon != null )
			{
				Card teamLeader = new Card( setRoom.leader_card_uid );
				teamLeader.level = setRoom.leader_card_level;
				teamLeader.luck = setRoom.leader_card_luck_level;
				this.cardIcon.card =teamLeader;
			}
			uint attributeId = DB.Instance.StageInfo.attribute( this.stageId );
			this.SetImage( this.attributeIcon, DB.Instance.AttributeType.icon( attributeId ) );
			this.SetMessage( this.levelText, DB.Instance.StageInfo.indexMsg( this.stageId ) );
			this.SetMessage( this.titleText, DB.Instance.StageInfo.title( this.stageId ) );
			// マルチ独自部分
			if( this.clearObj != null )
			{
				 this.clearObj.SetActive(false);
			}
			if( this.newObj != null )
			{
				 this.newObj.SetActive(false);
			}	
			if( this.costText != null )
			{
				// ルームのためコストは表示させない
				this.costText.gameObject.SetActive(false);
			}
			int recommendedLv=DB.Instance.StageInfo.recommendedLevel(this.stageId);
			if( this.levelNumText != null )
			{
        		// Unlike SetStage, which writes the bare number, the room banner puts a message
        		// label in front of the recommended level.
        		this.levelNumText.text = GetMessage(11695) + recommendedLv.ToString(); //「推奨」 
			}
			if( this.playLimitNumText != null )
			{
				//　ダミーとして入場可能な数は通知しない
				this.playLimitNumText.text = null;
			}
			if( this.playLimitNumObj != null )
			{
				for( int index = 0; index < this.playLimitNumObj.Length; index++ )
				{
					if( this.playLimitNumObj[ index ] == null )
					{
						return;
					}
					this.playLimitNumObj[ index ].SetActive( false );
				}
			}
			if( this.lockObj != null )
			{
				this.lockObj.SetActive( false );
			}
			if( this.hostNameText != null )
			{
				 this.hostNameText.text = setRoom.host_name;
			}
			if( this.commentText != null )
			{
				this.commentText.text = setRoom.room_comment;
			}
			if( this.levelLimitText != null )
			{
				this.levelLimitText.text = GetMessage(11696);//ランク制限
			}
			if( this.levelLimitObj != null )
			{
				// rank_limit and fast_mode map directly onto the visibility of the rank-limit
				// group and the fast marker.
				this.levelLimitObj.SetActive(setRoom.rank_limit);
			}
			if( this.fastImage != null )
			{
				this.fastImage.gameObject.SetActive(setRoom.fast_mode);
			}
		}
		/// <summary>
		/// Id 0 means no image, so the target keeps its current sprite instead of being cleared.
		/// </summary>
		private void SetImage(Image target,uint id)
		{
			if( target == null || id == 0 )
			{
				return;
			}
			ImageCache.SubscribeToImage( target, id );
		}
		/// <summary>
		/// Unlike SetImage, id 0 sets the text to null rather than leaving it as it was.
		/// </summary>
		private void SetMessage(Text target,uint id)
		{
			if( target == null )
			{
				return;
			}
			target.text = (0<id)? MessageManager.Instance.GetMessage( id ):null;
		}
		private int GetCommonKeyValueInt(uint id)
		{
			if( id == 0 )
			{
				return 0;
			}
			CommonKeyValue commonKeyValue = DB.Instance.CommonKeyValue;
			return commonKeyValue.value_int(id);
		}
		/// <summary>
		/// Registers the click handler once; with no button assigned, the banner only displays.
		/// </summary>
		private void Start()
		{
			if( this.stageButton == null )
			{
				return;
			}
			this.stageButton.onClick.AddListener( this.OnPush);
		}
		/// <summary>
		/// Both callbacks are checked, but each setup clears one when it sets the other, so at most
		/// one fires. Before any successful setup, a press does nothing.
		/// </summary>
		private void OnPush()
		{
			if( pushStageAction != null )
			{
				this.pushStageAction( this.eventId, this.stageId );
			}
			if(pushRoomAction!=null)
			{
				this.pushRoomAction(this.roomData);
			}
		}
		/// <summary>
		/// Returns null for id 0 without asking MessageManager.
		/// </summary>
		private string GetMessage( uint id )
		{
			return id == 0 ? null : MessageManager.Instance.GetMessage( id );
		}
		
	}
}
