/*
 * A battle-view character model that adds battle body and head resources, a body shader swap and
 * renderer visibility on top of the shared character control. Start keeps the component disabled
 * until the base, body and hair loads finish, then caches the child renderers that SetVisible
 * toggles. OnLoadModelCreate runs the base model creation and LoadShader side by side and waits
 * until both subscription fields are cleared; StopLoad disposes both.
 */
namespace Tiger.InGame
{
	using System;

	using UniRx;

	using UnityEngine;

	using DBaccessor;

	public class BattleCharacter : Tiger.OutGame.CharacterControl
	{
		private Renderer[] renderers;

		public bool Visible { get; private set; }

		private IDisposable baseLoadModelCreate;

		private IDisposable loadShaderFunc;

		private System.Collections.IEnumerator Start()
		{
			// The component stays disabled until loading ends. The true argument makes the
			// renderer cache include inactive children.
			this.enabled = false;

			yield return new WaitUntil(() => this.IsLoadEnd() && this.IsLoadEndBody() && this.IsLoadEndHair());
			this.renderers = this.gameObject.GetComponentsInChildren<Renderer>(true);
			this.Visible   = true;
			this.enabled   = true;
		}

		public void SetVisible(bool isVisible)
		{
			// Before Start caches the renderers, calls do nothing and Visible keeps its old value.
			if (this.renderers == null)
			{
				return;
			}

			for (int i = 0; i < this.renderers.Length; i++)
			{
				this.renderers[i].enabled = isVisible;
			}

			this.Visible = isVisible;
		}

		public void SetCharacter(Tiger.OutGame.Character data)
		{
			if (data != null)
			{
				this.SetCharacter(data.info.uid, 0, 0, null);
			}
		}

		public void SetRuntimeAnimatorController(RuntimeAnimatorController setController)
		{
			Animator bodyAnimator = bodyObject != null ? bodyObject.GetComponent<Animator>() : null;
			if (bodyAnimator != null && setController != null)
			{
				bodyAnimator.runtimeAnimatorController = setController;
			}
		}

		protected override uint GetBodyResId(uint tableId)
		{
			var uid = DB.Instance.CostumeBody.battleBodyResource(tableId);
			// A zero battle resource falls back to the base lookup.
			return uid != 0 ? uid : base.GetBodyResId(tableId);
		}

		protected override uint GetHeadResId(uint tableId)
		{
			var uid = DB.Instance.CostumeBody.battleHeadResource(tableId);
			return uid != 0 ? uid : base.GetHeadResId(tableId);
		}

		public override void StopLoad()
		{
			base.StopLoad();

			StopLoadFunc(ref this.baseLoadModelCreate);
			StopLoadFunc(ref this.loadShaderFunc);
		}

		//ベースのアバターとシェーダー読み込み終わりを相乗りで待つ
		protected override System.Collections.IEnumerator OnLoadModelCreate()
		{
			StopLoadFunc(ref this.baseLoadModelCreate);
			// Each completion callback nulls its own field, and the loop below waits for both
			// fields to become null. AddTo ties each subscription to this object's lifetime.
			this.baseLoadModelCreate = Observable
								  .FromCoroutine(_ => base.OnLoadModelCreate())
								  .Subscribe(_ => this.baseLoadModelCreate = null)
								  .AddTo(this);

			StopLoadFunc(ref this.loadShaderFunc);
			bool shaderLoaded = false;
			this.loadShaderFunc = Observable
								  .FromCoroutine(_ => LoadShader())
								  .Subscribe(_ => { shaderLoaded = true; this.loadShaderFunc = null; })
								  .AddTo(this);
			// If LoadShader finished inside Subscribe, its callback ran before the assignment,
			// which then stored a finished subscription. Clearing the field here keeps the wait
			// loop from spinning forever.
			if (shaderLoaded)
			{
				this.loadShaderFunc = null;
			}

			while (this.baseLoadModelCreate != null || this.loadShaderFunc != null)
			{
				yield return null;
			}
		}

		private System.Collections.IEnumerator LoadShader()
		{
			const uint resId = 250069;

			var loadAssetOperation = AssetBundles.AssetBundleManager.LoadAssetAsync(resId, typeof(Shader));
			// A missing operation or asset ends the load without changing the shader.
			if (loadAssetOperation == null)
			{
				string ab = DB.Instance.ResourceFiles.assetBundleName(resId);
				//resource err
				yield break;
			}

			yield return new WaitUntil(loadAssetOperation.IsDone);

			Shader shaderBuff = loadAssetOperation.GetAsset<Shader>();
			if (shaderBuff == null)
			{
				string full = DB.Instance.ResourceFiles.fileName(resId);
				//resource err
				yield break;
			}

			SetShaderToBody(shaderBuff);
		}

		private void SetShaderToBody(Shader setShader)
		{
			if (skinnedMeshRendererBuffBody.IsNullOrEmpty() || setShader == null)
			{
				return;
			}

			for (int rendererIndex = 0; rendererIndex < skinnedMeshRendererBuffBody.Length; rendererIndex++)
			{
				if (skinnedMeshRendererBuffBody[rendererIndex] != null && skinnedMeshRendererBuffBody[rendererIndex].material != null && skinnedMeshRendererBuffBody[rendererIndex].material.shader != null)
				{
					//インスタンス化
					Material newMaterial = new Material(skinnedMeshRendererBuffBody[rendererIndex].material);
					newMaterial.shader = setShader;
		
					skinnedMeshRendererBuffBody[rendererIndex].material = newMaterial;
				}
			}
		}
	}
}
