/*
 * Drives data linkage on the receiving side through a chain of dialogs whose result handlers Awake
 * registers. Open starts the flow by clearing input and showing the linkage type dialog. Choosing
 * ID opens the ID and password dialog; Facebook or Twitter ask for confirmation, log in through
 * the SDK and use the account id with an empty password. ApiSocialConfirm stores id, password and
 * service id in fields that ApiSocialInheritanceid reuses, so a confirm must succeed first. Its
 * success shows the platform dialog, which may lead to the coin dialog before inheritance. Cancels
 * and failures return to Open.
 */
using Message;
using System.Collections;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using Tiger.Common;
using TwitterKit.Unity;
using UnityEngine;

using UnityEngine.UI;

using Facebook.Unity;

namespace Tiger.OutGame {
    public class DataLinkageReceiveControl : MonoBehaviour {

        [Header ("Lingage select dialog")]
        public DialogControl linkageSelectDialog;
        public LinkageSelectControl linkageSelectControl;

        [Header ("ID registration dialog")]
        public DialogControl idRegistrationDialog;
        public IdRegistrationControl idRegistrationControl;

        [Header ("Success dialog")]
        public DialogControl successDialog;

        [Header ("Coin extinction dialog")]
        public DialogControl coinExtinctionDialog;
        public CoinExtinctionControl coinExtinctionControl;

        [Header ("Different plattform dialog")]
        public DialogControl differentPlatformDialog;

        [Header ("Title Control")]
        public TitleControl titleControl;

        /// <summary>
        /// Set by ApiSocialConfirm and read back by ApiSocialInheritanceid.
        /// </summary>
        private string _idString;
        private string _passwordString;
        private int _serviceId;

        void Awake () {
            // All handlers register with priority 0. The platform and coin dialogs are wired only
            // when assigned.
            GuildControl.OnResult (
                linkageSelectDialog,
                DialogControl.DialogResult.Yes,
                _ => {
                    if (linkageSelectControl.linkageType == LinkageSelectControl.LinkageType.ID) {
                        this.InputIdAndPassword ();
                    } else {
                        // Social routes ask for confirmation first. Only the OK action starts the
                        // login, and the cancel label is a fixed string.
                        HeaderControl.ShowConfirmDialog (
                            MessageManager.Instance.GetMessage (18565),
                            MessageManager.Instance.GetMessage (18566),
                            MessageManager.Instance.GetMessage (19936),
                            "キャンセル",
                            () => {
                                if (linkageSelectControl.linkageType == LinkageSelectControl.LinkageType.Facebook) {
                                    List<string> permissions = new List<string> ();
                                    // Uses an empty permission list. A login counts only if it was
                                    // not cancelled and has no error; any failure shows an alert
                                    // whose OK reopens the selection.
                                    FB.LogInWithReadPermissions (permissions, result => {
                                        if (!result.Cancelled && result.Error.IsNullOrEmpty ()) {
                                            Debug.Log ("Facebook ID = " + AccessToken.CurrentAccessToken.UserId);
                                            StartCoroutine (this.ApiSocialConfirm (AccessToken.CurrentAccessToken.UserId, string.Empty));
                                        } else {
                                            HeaderControl.ShowAlertDialog (MessageManager.Instance.GetMessage (18567), MessageManager.Instance.GetMessage (18568), "OK", Open);
                                        }
                                    });
                                }
                                else if (linkageSelectControl.linkageType == LinkageSelectControl.LinkageType.Twitter) {
                                    // Init runs before LogIn. The success callback passes the
                                    // numeric user id on as a string.
                                    Twitter.Init ();
                                    var session = Twitter.Session;
                                    Twitter.LogIn (
                                        x => {
                                            Debug.Log ("Twitter ID = " + x.id);
                                            StartCoroutine (this.ApiSocialConfirm (x.id.ToString (), string.Empty));
                                        },
                                        y => {
                                            HeaderControl.ShowAlertDialog (MessageManager.Instance.GetMessage (18569), MessageManager.Instance.GetMessage (18570), "OK", Open);
                                        });
                                }
                            }
                        );
                    }
                },
                priority : 0);

            GuildControl.OnResult (
                idRegistrationDialog,
                DialogControl.DialogResult.Yes,
                _ => {
                    // The ID and password come straight from the registration inputs.
                    StartCoroutine (this.ApiSocialConfirm (idRegistrationControl.idSstring, idRegistrationControl.passwordString));
                },
                priority : 0);

            GuildControl.OnResult (
                idRegistrationDialog,
                DialogControl.DialogResult.Cancel,
                _ => {
                    Open();
                },
                priority: 0);

            if (differentPlatformDialog != null) {
                GuildControl.OnResult (
                    differentPlatformDialog,
                    DialogControl.DialogResult.Yes, _ => {
                        // When the network data flag is set, the coin dialog shows the
                        // compensation count and must be accepted before inheritance. Otherwise
                        // inheritance starts at once.
                        if (Data.Instance.network_data.is_other_platform) {
                            coinExtinctionControl.gemCount.text = Data.Instance.network_data.compensation_coin_num.ToString ();
                            coinExtinctionDialog.Show ();
                        } else {
                            StartCoroutine (this.ApiSocialInheritanceid ());
                        }
                    },
                    priority : 0);
                GuildControl.OnResult (
                    differentPlatformDialog,
                    DialogControl.DialogResult.Cancel,
                    _ => {
                        Open ();
                    },
                    priority : 0);
            }
            if (coinExtinctionDialog != null) {
                GuildControl.OnResult (
                    coinExtinctionDialog,
                    DialogControl.DialogResult.Yes,
                    _=> {
                        StartCoroutine (this.ApiSocialInheritanceid ());
                    },
                    priority: 0
                );
                GuildControl.OnResult (
                    coinExtinctionDialog,
                    DialogControl.DialogResult.Cancel,
                    _=> {
                        Open ();
                    },
                    priority: 0
                );
            }
        }

        public void Open () {
            // Resetting the inputs and the type means every restart begins from an empty
            // selection.
            idRegistrationControl.idSstring = string.Empty;
            idRegistrationControl.passwordString = string.Empty;
            linkageSelectControl.linkageType = LinkageSelectControl.LinkageType.None;
            linkageSelectDialog.Show ();
        }

        void InputIdAndPassword () {
            // Input is re-enabled each time the dialog opens.
            idRegistrationControl.inputId.interactable = true;
            idRegistrationDialog.Show ();
        }

        IEnumerator ApiSocialConfirm (string idString, string passwordString) {
            _idString = idString;
            _passwordString = passwordString;
            // The service id comes from the linkage type at confirm time; for the ID route, the
            // type is still ID here.
            _serviceId = DataLinkageSendControl.linkageTypeToserviceId(linkageSelectControl.linkageType);
            yield return ApiControl.SocialConfirm (Data.Instance.local_save.uuid, _passwordString, _idString, _serviceId,
                (res) => {
                    // On failure, the server's message is shown and OK restarts the flow through
                    // Open.
                    if (res.ResultCode == Caltenex.WebNetwork.ResultCode.SUCCESS) {
                        Debug.Log(string.Format("password = {0}, idString = {1}, is_othre_platform = {2}.", Data.Instance.network_data.platform_id, Data.Instance.network_data.compensation_coin_num, Data.Instance.network_data.is_other_platform));
                        differentPlatformDialog.Show ();
                    } else {
                        HeaderControl.ShowAlertDialog (res.ErrorMessage, "データ引継ぎ", "OK", Open);
                    }
                },
                new[] { 0, 1, 2 }
            );
        }

        IEnumerator ApiSocialInheritanceid () {
            // A new uuid is sent along with the current one and stored in local_save only in the
            // success callback, together with the profile id from the response. The tutorial
            // progress, title id and success dialog are updated after that.
            var uuid = System.Guid.NewGuid ().ToString ();
            yield return ApiControl.SocialInheritanceid (Data.Instance.local_save.uuid, uuid, _passwordString, _idString, _serviceId, (a) => {
                Data.Instance.local_save.uuid = uuid;
                Data.Instance.local_save.user_profile_id = a.response.respace.user_profile_id;
                LocalSaveData.Instance.SetTutorialProgress(10000);
                titleControl.UpdateId ();
                successDialog.Show ();

            });
        }
    }
}
