/*
 * Test harness for Reaction. The Start coroutine brings up the API, asset bundles and database and
 * ensures a persistent PhotonManager exists. It then loads the reaction sprites and registers them
 * with ReactionResources. Afterwards each key press plays a random settings uid with a random
 * amount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame.UI
{
    public class ReactionTest : MonoBehaviour
    {
        [SerializeField]
        private Reaction reactionView;

        private ReactionUIResourceLoader loader = new ReactionUIResourceLoader();

        private IEnumerator Start()
        {
            // DB初期化
            yield return Tiger.OutGame.ApiControl.ApiInit(null, null);
            yield return base.StartCoroutine(Tiger.OutGame.GameControl.current.LoadAssetBundleManager());
            yield return new WaitUntil(() => DBaccessor.DB.IsReady);

            // The action-definition extensions are initialised only after this load completes.
            yield return DBaccessor.DB.Instance.Load(2);
            DBaccessor.DB.Instance.BattleActionDef.InitializeExtensions();

            if (Photon.PhotonManager.Instance == null)
            {
                GameObject obj = new GameObject("PhotonManager");
                obj.AddComponent<Photon.PhotonManager>();
                // Kept across scene loads, so later scenes find the same instance.
                DontDestroyOnLoad(obj);
            }

            while (!DBaccessor.DB.IsReady) { yield return null; }

            loader.SetLoadResources();
            loader.LoadAsync();
            yield return new WaitUntil(() => loader.IsLoaded);
            // Registration must come before any Play, since caption and number lookups read these
            // resources; the loader is unloaded once the entity is created.
            ReactionResources.Instance.RegisterResources(loader.CreateEntity());
            loader.Unload();
        }

        private static System.Func<bool> bro;

        private void Update()
        {
            if(null == reactionView)
            {
                return;
            }
            if(Input.anyKeyDown)
            {
                uint[] uids = DBaccessor.DB.Instance.BattleReactionUISettings.GetUIDArray();
                reactionView.Play( uids[new brivovio.TBrand().Range( 1, uids.Length )], new brivovio.TBrand().Range( 0, 119229 ) );
            }
        }
    }
}
