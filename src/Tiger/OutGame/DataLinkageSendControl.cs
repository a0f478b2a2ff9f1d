/*
 * Runs the sending side of account data linkage. The player picks a target in the selection
 * dialog, and that choice decides between two paths: the server issues a new ID, or a Facebook or
 * Twitter login supplies an external user ID. Awake wires dialog results to handlers, and Open
 * resets the shared controls before showing the selection dialog. Each coroutine calls ApiControl
 * and opens the next dialog from its callback. Failed logins and a cancelled registration return
 * through Open.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// データ連携(送信側)制御を行うクラス
	/// </summary>
	public class DataLinkageSendControl : MonoBehaviour
	{
		//////////////////////////////////////////////
		//////////////////////////////////////////////

		// ダイアログ
		//連携先選択
		[Header("Lingage select dialog")]
		public DialogControl linkageSelectDialog = null;
		public LinkageSelectControl linkageSelectControl = null;
		// ID登録系
		[Header("ID registration dialog")]
		public DialogControl idRegistrationDialog = null;
		public IdRegistrationControl idRegistrationControl = null;
		// 成功
		[Header("Success dialog")]
		public DialogControl successDialog = null;
		
		//////////////////////////////////////////////
		//////////////////////////////////////////////

		//イベントにダイアログの挙動を生やしておく
		private void Awake()
		{
			// Yes branches on the type held in linkageSelectControl. The ID path goes straight to
			// the server, while the social types first pass a confirmation dialog and then a
			// platform login.
			GuildControl.OnResult(linkageSelectDialog, DialogControl.DialogResult.Yes, _ =>
			{
				//ID発行
				if(linkageSelectControl.linkageType == LinkageSelectControl.LinkageType.ID)
				{
					StartCoroutine(ApiSocialIdissue());
				}
				//それ以外のSNS
				else
				{
					HeaderControl.ShowConfirmDialog(
						Message.MessageManager.Instance.GetMessage(18565), 
						Message.MessageManager.Instance.GetMessage(18566), 
						Message.MessageManager.Instance.GetMessage(19936), "キャンセル", 
						() => {
							if(linkageSelectControl.linkageType == LinkageSelectControl.LinkageType.Facebook)
							{
							// facebook
							FB.LogInWithReadPermissions(new List<string>(),
									delegate (ILoginResult result)
									{
										// Only a login that was neither cancelled nor errored
										// counts, and its token's user ID is sent; otherwise an
										// alert whose callback is Open brings back the selection
										// dialog.
										if (result.Cancelled == false && result.Error.IsNullOrEmpty())
										{
											Debug.Log("Facebook ID = " + AccessToken.CurrentAccessToken.UserId);
											StartCoroutine(ApiSocialSnscooperation(AccessToken.CurrentAccessToken.UserId));
										}
										else
										{
											HeaderControl.ShowAlertDialog(
												Message.MessageManager.Instance.GetMessage(18567),
												Message.MessageManager.Instance.GetMessage(18568),
												"OK",
												Open, false);
										}
									});
								
							}
							else if(linkageSelectControl.linkageType == LinkageSelectControl.LinkageType.Twitter)
							{
							//Twitter
							TwitterKit.Unity.Twitter.Init();
								TwitterKit.Unity.TwitterSession session = TwitterKit.Unity.Twitter.Session;

								TwitterKit.Unity.Twitter.LogIn(
								success: x =>
								{
									Debug.Log("Twitter ID = " + x.id);
									StartCoroutine(ApiSocialSnscooperation(x.id.ToString()));
								},
								failure: y =>
								{
									HeaderControl.ShowAlertDialog(
											Message.MessageManager.Instance.GetMessage(18569),
											Message.MessageManager.Instance.GetMessage(18570),
											"OK",
											Open, false);
								});
							}
						}, null, false);
				}
				
			});

			// Submits whatever password the registration control holds at the moment Yes is
			// pressed.
			GuildControl.OnResult(idRegistrationDialog, DialogControl.DialogResult.Yes,
				_ => StartCoroutine(ApiSocialIddecision(idRegistrationControl.passwordString)));

			GuildControl.OnResult(idRegistrationDialog, DialogControl.DialogResult.Cancel, _ => Open());
		}

		//////////////////////////////////////////////
		//////////////////////////////////////////////

		//外部から叩く
		public void Open()
		{
			//表示前にIdはから
			idRegistrationControl.idSstring = string.Empty;
			// Clearing these fields and the type on each open keeps values from an earlier attempt
			// out of this one.
			idRegistrationControl.passwordString = string.Empty;
			
			//連携選択も毎回初期化
			linkageSelectControl.linkageType = LinkageSelectControl.LinkageType.None;

			//連携先選択ダイアログを開く
			linkageSelectDialog.Show();
		}

		//ID入力とパスワード発行系ダイアログ
		private void InputIdAndPassword()
		{
			//ID入力ではIDを変更可能にする
			idRegistrationControl.inputId.interactable = true;
			idRegistrationDialog.Show();
		}

		//////////////////////////////////////////////
		//////////////////////////////////////////////

		//共通キーバリューから連携タイプ＝＞サービスID
		public static int linkageTypeToserviceId(LinkageSelectControl.LinkageType linkageType)
		{
			// Each linkage type reads its own key from the common key-value table; None and any
			// other value fall through to the last key.
			return	linkageType == LinkageSelectControl.LinkageType.Facebook? DBaccessor.DB.Instance.CommonKeyValue.IntValue(33001U):
					linkageType == LinkageSelectControl.LinkageType.Twitter ? DBaccessor.DB.Instance.CommonKeyValue.IntValue(33002U) :
					linkageType == LinkageSelectControl.LinkageType.ID 		? DBaccessor.DB.Instance.CommonKeyValue.IntValue(33003U) :
					//０ならデフォルト値
					DBaccessor.DB.Instance.CommonKeyValue.IntValue(33000U);
		}

		//////////////////////////////////////////////
		//////////////////////////////////////////////

		//IDやパスワード発行辺りはまとめる

		#region ID/PW

		//ID新規発行※パスワードはまだ発行しない
		private IEnumerator ApiSocialIdissue()
		{
			// After the ID is issued, the callback copies inheritance_id from the shared network
			// data into the control and shows the registration dialog with the ID locked, unlike
			// InputIdAndPassword, which leaves it editable.
			yield return ApiControl.SocialIdissue(_ =>
			{
				//UIに更新
				idRegistrationControl.idSstring = Common.Data.Instance.network_data.inheritance_id;

				//ID発行の確認ではIDを変更不可能にする
				idRegistrationControl.inputId.interactable = false;
				idRegistrationDialog.Show();
			});
		}

		private IEnumerator ApiSocialIddecision(string password)
		{
			yield return ApiControl.SocialIddecision(password, _ => successDialog.Show());
		}

		//ID連携※という名の各種ソーシャル連携
		private IEnumerator ApiSocialSnscooperation(string idString)
		{
			// The service ID comes from the type still held in linkageSelectControl, so that value
			// must survive from the selection until this call.
			yield return ApiControl.SocialSnscooperation(linkageTypeToserviceId(linkageSelectControl.linkageType), idString, true,
				_ => successDialog.Show());
		}

		#endregion
	}
}
