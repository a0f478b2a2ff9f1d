/*
 * Static helpers for MonoBehaviour scripts. One creates a named GameObject carrying a given
 * script. The rest find Transforms, components or GameObjects below a Transform, either by name
 * with a depth-first recursive search or by a relative path through Transform.Find.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace brivovio
{
	//当クラスは、MonoBehaviourを継承したクラスに対して、新しく追加した無名なGameObjectに指定のScriptを割り当てる操作を行ったり、
	//今まで使い慣れていたスクリプトとの互換性を損なわないようなヘルパー関数を提供する。
	public class TBmonoBehaviour : MonoBehaviour {
		//コンストラクタ
		//親を指定されなかった場合は、parentに、nullを指定してください。
		public static T CreateGameObject<T>(string name, GameObject parent = null) where T:TBmonoBehaviour {
			GameObject new_go = new GameObject(name);
			T script = new_go.AddComponent<T>();
			if (parent != null) {
				// Setting transform.parent keeps world position, so the new object stays at the
				// world origin, not the parent's.
				new_go.transform.parent = parent.transform;
			}
			return script;
		}
		//1個目に見つけた、Transformコンポーネントを返す。
		public static Transform SearchTrnasform(Transform t, string name) {
			//名前が一致していたら返す。
			if (t.name.Equals(name)) {
				return t;
			}

			//再帰で検索する
			for (int i = 0; i < t.childCount; ++i) {
				Transform comp_t = t.GetChild(i);
				if (comp_t != null) {
					//再帰検索
					Transform found_comp_t = brivovio.TBmonoBehaviour.SearchTrnasform(comp_t, name);
					if (found_comp_t != null) {
						return found_comp_t;
					}
				}
			}
			//検索失敗
			return null;
		}

		//1個目に見つけた、Componenntコンポーネントを返す。
		public static T SearchTrnasform<T>(Transform t, string name) {
			//名前が一致していたら返す。
			if (t.name.Equals(name)) {
				T ret = t.GetComponent<T>();
				return ret;
			}

			//再帰で検索する
			for (int i = 0; i < t.childCount; ++i) {
				Transform child = t.GetChild(i);
				if (child != null) {
					//再帰検索
					T component = brivovio.TBmonoBehaviour.SearchTrnasform<T>(child, name);
					if (component != null) {
						return component;
					}
				}
			}
			//検索失敗
			return default(T);
		}

		//指定の子階層以下から指定のコンポーネントを取得する。
		//引数はインスペクタから見える子オブジェクトの名称を指定して下さい。
		public static T SearchAssignPass<T>(Transform t,string pass) where T: Component {
			// Find follows a slash-separated path relative to t rather than searching every depth,
			// so "a/b" finds b only directly under a.
			Transform cenvas_t = t.Find(pass);
			//各種コンポーネントの取得
			if (cenvas_t != null) {
				T ret = cenvas_t.GetComponent<T>();
				return ret;
			}
			return null as T;
		}

		//指定の子階層以下のゲームオブジェクトの取得
		public static GameObject SearchAssignPass(Transform t,string pass) {
			Transform cenvas_t = t.Find(pass);
			//各種コンポーネントの取得
			if (cenvas_t != null) {
				return cenvas_t.gameObject;
			}
			return null;
		}

		//指定のコンポーネントを、引数で指定したListにAddRange関数を使って格納する。
		public static void SearchTrnasform<T>(Transform i_t, ref List<T> ref_components) where T:Component {
			// Collects matches from i_t and all descendants in depth-first order. The list is
			// never cleared, so repeated calls accumulate.
			T[]	components = i_t.GetComponents<T>();
			//取得に成功
			if ( components != null && components.Length > 0) {
				ref_components.AddRange(components);
			}
			for (int i = 0; i < i_t.childCount; ++i) {
				Transform child_t = i_t.GetChild(i);
				if (child_t != null) {
					//再帰検索
					brivovio.TBmonoBehaviour.SearchTrnasform<T>(child_t, ref ref_components);
				}
			}
		}
	}
}
