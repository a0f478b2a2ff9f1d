/*
 * Holds inspector references to the texts, image and OK button of a club confirmation view. It has
 * no behaviour of its own, since Start is empty.
 */
using DBaccessor;
using System.Security.Cryptography;
using Caltenex.WebNetwork;
using Tiger.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {
    public class CreateConfirmationControl : MonoBehaviour {

        [Header ("Display Objects")]
        public Text clubCostText;
        public Text clubName;
        public Text clubIntroduction;
        public Text clubPolicy;
        public Text clubApproval;
        public Text oshimen;
        public Image clubMark;

        [Header ("Buttons")]
        public ButtonAdapter okButton;

        // Use this for initialization
        void Start () {

        }
    }

}
