/*
 * Builds a character list dialog by cloning a template row for each displayable character once the
 * shared CharacterList has loaded, then refreshes those rows and shows the dialog on Open.
 * StartSetup must run first: Open and Close do nothing and GetCharaData returns null until the
 * setup flag turns true. Each row gets ChangeChara as its callback, so a click on an owned row
 * passes that character uid to every listener in onChangeCharaFunc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Message;
using DBaccessor;

namespace Tiger
{
	namespace OutGame
	{
		public class CharacterListDialogControl : MonoBehaviour
		{
			public DialogControl dialogControl;
			public GameObject dataStage;
			public GameObject dataBase;

			public delegate void OnChangeChara(uint charaId);
			public List<OnChangeChara> onChangeCharaFunc = new List<OnChangeChara>();

			/// <summary>
			/// False while the load runs; set true at once when no template or container is
			/// assigned, so the dialog counts as ready with no rows.
			/// </summary>
			public bool setup { get; protected set; }
			
			protected List<CharacterListDialogData> charaDataList = new List<CharacterListDialogData>();

			IDisposable loadCoroutine;

			public void StartSetup()
			{
				if(dataStage == null || dataBase == null)
				{
					setup = true;
					return;
				}

				setup = false;

				dataBase.SetActive(false);

				if(loadCoroutine != null)
				{
					loadCoroutine.Dispose();
				}
				// FromCoroutine emits once when Setup finishes, which sets the flag; AddTo ties
				// the subscription to this component's lifetime.
				loadCoroutine = Observable.FromCoroutine(_ => Setup()).Subscribe(_ => setup = true).AddTo(this);
			}

			public bool IsSetup()
			{
				return setup;
			}

			public void Open()
			{
				if(setup && dialogControl != null)
				{
					// Refreshes the shared data first so UpdateData reads current rank, exp and
					// new-costume flags.
					CharacterList.Instance.DataListUpdate();

					UpdateData();

					dialogControl.Show();
				}
			}

			/// <summary>
			/// Re-reads each existing row's character by its stored uid; rows are neither added nor
			/// removed, and a uid the list no longer knows leaves its row unchanged.
			/// </summary>
			public void UpdateData()
			{
				if(charaDataList.IsNullOrEmpty())
				{
					return;
				}

				for(int i = 0; i < charaDataList.Count; i++)
				{
					SetCharaDetaToListData(CharacterList.Instance.GetCharaData(charaDataList[i].charaUid), charaDataList[i]);
				}
			}

			public bool IsOpen()
			{
				return dialogControl != null && dialogControl.isActiveAndEnabled;
			}

			public void Close()
			{
				if(setup && dialogControl != null)
				{
					dialogControl.Close();
				}
			}

			/// <summary>
			/// Null before setup finishes or for a uid CharacterList does not know; otherwise the
			/// character data itself.
			/// </summary>
			public Tiger.OutGame.Character GetCharaData(uint charaId)
			{
				if(!setup)
				{
					return null;
				}

				CharacterList.CharaData charaData = CharacterList.Instance.GetCharaData(charaId);

				return charaData != null ? charaData.data : null;
			}
			
			public void ChangeChara(uint setCharaUid)
			{
				if(!onChangeCharaFunc.IsNullOrEmpty())
				{
					for(int i = 0; i < onChangeCharaFunc.Count; i++)
					{
						if(onChangeCharaFunc[i] == null)
						{
							continue;
						}
						
                        onChangeCharaFunc[i](setCharaUid);
					}
				}
			}

			void OnDestroy()
			{
				if(loadCoroutine != null)
				{
					loadCoroutine.Dispose();
				}
			}

			IEnumerator Setup()
			{
				if(charaDataList != null)
				{
					charaDataList.Clear();
				}

				if(dataStage != null && dataBase != null)
				{
					bool charaListSetup = false;

					// Polls a flag set when the inner coroutine completes, yielding one frame per
					// check.
					Observable.FromCoroutine(_ => CharacterList.Instance.Setup(gameObject)).Subscribe(_ => charaListSetup = true).AddTo(this);

					while(!charaListSetup)
					{
						yield return null;
					}

					List<CharacterList.CharaData> listBuff = CharacterList.Instance.dataList;

					if(!listBuff.IsNullOrEmpty())
					{
						for(int i = 0; i < listBuff.Count; i++)
						{
							// Only characters whose list_display value is 1 get a row, in dataList
							// order.
							if(DB.Instance.CharacterInfo.get_list_display(listBuff[i].uid) == 1)
							{
								CreateData(listBuff[i]);
							}
						}
					}
				}
			}

			void CreateData(CharacterList.CharaData charaData)
			{
				GameObject obj = Instantiate(dataBase, dataStage.transform);

				CharacterListDialogData data = obj != null ? obj.GetComponent<CharacterListDialogData>() : null;

				if(data == null)
				{
					return;
				}

				SetCharaDetaToListData(charaData, data);

				charaDataList.Add(data);
			}

			/// <summary>
			/// A null character or row is ignored. A character without data is shown as level 0,
			/// exp 0 and no new badge, which makes its row non-interactable.
			/// </summary>
			void SetCharaDetaToListData(CharacterList.CharaData charaData, CharacterListDialogData listData)
			{
				if(charaData == null || listData == null)
				{
					return;
				}

				if(charaData.data != null)
				{
					listData.SetupCharaData(ChangeChara, charaData.uid, charaData.data.Rank, (int)charaData.data.Exp, charaData.newCostumeHave);
				}
				else
				{
					listData.SetupCharaData(ChangeChara, charaData.uid, 0, 0, false);
				}
			}
		}
	}
}
