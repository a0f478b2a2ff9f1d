/*
 * One row of the character list: SetupCharaData fills name, icon, level text, exp gauge and new
 * badge, and enables the button only when the level is above zero. A click reaches the stored
 * callback only for owned characters and passes the row's uid back to the list control. Name and
 * icon reload only when the uid changes, so repeated refreshes update only text and gauge.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Message;
using DBaccessor;

namespace Tiger
{
	namespace OutGame
	{
		public class CharacterListDialogData : MonoBehaviour
		{
			public uint charaUid { get; protected set; }
	
			public bool charaHave { get; protected set; }
	
			[SerializeField]
			protected Image charaImage;        // キャラ画像
	
			[SerializeField]
			protected Button button;           // ボタン
	
			[SerializeField]
			protected GameObject newBadge;     // 新規バッジ
	
			[SerializeField]
			protected GameObject disable;      // ボタンが押せないときの表示物
	
			[SerializeField]
			protected Text nameText;           // 名前表示テキスト
	
			[SerializeField]
			protected Text lvText;             // Lv表示テキスト
	
			[SerializeField]
			protected RectTransform expBarRect;       // 経験値ゲージ
	
			CharacterListDialogControl.OnChangeChara onChangeChara = null;
	
			public void SetupCharaData(CharacterListDialogControl.OnChangeChara setOnChangeChara, uint setCharaUid, int setLv = 0, int setExp = 0, bool newFlag = false)
			{
				// charaUid starts at 0, so a first call with uid 0 skips name and icon loading.
				if(charaUid != setCharaUid)
				{
					SetName(setCharaUid);
					SetCharaImage(setCharaUid);
				}

				charaUid = setCharaUid;
	
				onChangeChara = setOnChangeChara;
	
				// Ownership comes from the level alone: level 0 means not owned.
				charaHave = setLv > 0;
	
				SetButtonActive(charaHave);
	
				SetLvText(setLv);
	
				if(charaHave)
				{
					SetExp(setLv, setExp);
				}
				else
				{
					ResetExp();
				}
				
				
				if(newBadge != null)
				{
					newBadge.SetActive(newFlag);
				}
	
				gameObject.SetActive(true);
			}
	
			protected void SetButtonActive(bool setActive)
			{
				if(button != null)
				{
					button.interactable = setActive;
				}
				
				if(disable != null)
				{
					disable.SetActive(!setActive);
				}
			}
	
			void Start()
			{
				if(button != null)
				{
					button.onClick.AddListener(OnButton);
				}
			}
	
			string GetMessage(uint messageId, params object[] args)
			{
				// Id 0 yields null instead of a lookup, which blanks the target text.
				if(messageId == 0)
				{
					return null;
				}
		
				return Message.MessageManager.Instance.GetMessage(messageId, args);
			}
	
			void SetName(uint uid)
			{
				if(nameText == null)
				{
					return;
				}
		
				if(uid == 0)
				{
					nameText.text = null;
					return;
				}
		
				nameText.text = GetMessage(DB.Instance.CharacterInfo.get_name(uid));
			}
	
			void SetCharaImage(uint uid)
			{
				if(charaImage == null || uid == 0)
				{
					return;
				}
		
				uint imageNumber = DB.Instance.CharacterInfo.get_icon(uid);
		
		        ImageCache.SubscribeToImage(charaImage, imageNumber).AddTo(this);
			}
	
			void SetLvText(int lv)
			{
				if(lvText == null)
				{
					return;
				}
		
				if(lv > 0)
				{
					lvText.text = GetLvText() + lv.ToString();
				}
				else
				{
					lvText.text = GetNotHaveCharaLvText();
				}
			}
	
			void SetExp(int lv, int exp)
			{
				if(expBarRect == null)
				{
					return;
				}
					
				// Pivot x 0 anchors the bar's left edge, so scaling x shrinks it toward the left.
				expBarRect.pivot = new Vector2(0, expBarRect.pivot.y);
				
				// Float division: exp 50 with NextExp 200 gives 0.25. Values past 1 are clamped,
				// and a NextExp of 0 gives infinity (NaN at exp 0), both of which end as 1 after
				// the clamp.
				float gage = exp / GetLvExp(lv);
				
				gage = gage < 1 ? gage : 1;
				
				Vector3 scale = expBarRect.localScale;
				
				scale.x = gage;
				
				expBarRect.localScale = scale;
			}
			
			float GetLvExp(int lv)
			{
				return DB.Instance.CharacterExpTable.get_NextExp(lv);
			}
	
			void ResetExp()
			{
				if(expBarRect == null)
				{
					return;
				}
					
				expBarRect.pivot = new Vector2(0, expBarRect.pivot.y);
				
				Vector3 scale = expBarRect.localScale;
				
				scale.x = 0;
				
				expBarRect.localScale = scale;
			}
	
			void OnButton()
			{
				// Ownership is checked again here, so an unowned row never fires the callback.
				if(charaHave && onChangeChara != null)
				{
					onChangeChara(charaUid);
				}
			}
	
			/// <summary>
			/// Level prefix is message 13038 formatted with message 671; unowned rows append
			/// message 674 to it.
			/// </summary>
			string GetLvText()
			{
				return GetMessage(13038, GetMessage(671));
			}
	
			string GetNotHaveCharaLvText()
			{
				return GetLvText() + GetMessage(674);
			}
		}
	}
}
