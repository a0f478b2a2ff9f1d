/*
 * Marks a follow result icon as failed by showing its failure image, and hides that image on
 * success.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class FollowResultIconControl : MonoBehaviour
    {
        [SerializeField]
        private Image _failureImage;

        public void SetState(bool isSuccess)
        {
            _failureImage.gameObject.SetActive(!isSuccess);
        }
    }
}
