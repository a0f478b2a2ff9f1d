/*
 * Pool of drop views reused in turn. Initialize must run before Play. Play projects the actor's
 * tank centre through the right split camera to screen space, then into local coordinates relative
 * to the split view's pivot, and reparents the next pooled view there to play the items.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections.Generic;

namespace Tiger.InGame.UI
{
    public class DropPlayer : MonoBehaviour
    {
        [SerializeField]
        private DropView viewPrefab;
        private DropView[] instances;
        private uint pushIndex = 0;
        [SerializeField]
        private uint instanceNum = 5;
        
        public void Initialize()
        {
            // Creates instanceNum views. With the default of 5, the sixth Play reuses the first
            // view even if it is still animating.
            instances = new DropView[instanceNum];
            for(int ix = 0; ix < instances.Length; ++ix)
            {
                instances[ix] = BattleObjectList.Instantiate(viewPrefab, transform, BattleObjectLife.BattleEnd);
                instances[ix].transform.localScale = Vector3.one;
            }
        }

        public void Play(List<DropInfo.DropItemType> itemList ,Actor actor)
        {
            // Empty or null lists and a null actor produce nothing, and the pool index does not
            // advance.
            if (itemList.IsNullOrEmpty() || actor == null)
            {
                return;
            }

            BattleView view = BattleManager.Instance.Views;
            TankView tankView = view.GetTankView(actor);
            SplitView splitView = view.Split.GetView(Split.Right);
            Camera camera = splitView.Camera;

            RectTransform parent = splitView.RectTransform;
            Vector3 startPos = RectTransformUtility.WorldToScreenPoint(camera, tankView.CenterLocator.position);

            Vector2 screenSize = new Vector2(Screen.width, Screen.height);

            // When the camera renders to a texture, the texture size is used to normalise instead
            // of the screen size.
            if(null != camera.targetTexture)
            {
                screenSize.x = camera.targetTexture.width;
                screenSize.y = camera.targetTexture.height;
            }
            // Example: screen 1920x1080 and point (960,270) give offset (0.5,0.25); a parent of
            // 800x600 with pivot (0.5,0.5) then gives (0,-150).
            Vector2 screenOffset = new Vector2(startPos.x / screenSize.x, startPos.y / screenSize.y);
            startPos.x = parent.rect.width * (screenOffset.x - parent.pivot.x);
            startPos.y = parent.rect.height * (screenOffset.y - parent.pivot.y);

            instances[pushIndex].gameObject.transform.SetParent(parent);
            instances[pushIndex].Play(itemList,startPos);

            // Cycles pushIndex through 0..instanceNum-1.
            pushIndex = ++pushIndex % instanceNum;
        }
    }
}
