/*
 * Builds the pages of a feature-release tutorial from the master DB entry for a uid, keeping only
 * contents with a non-zero title id. An entry whose stored uid doesn't match leaves the object
 * invalid with no pages. Pages are numbered from 1 in GetContent. Each Content looks up its title
 * and caption text through MessageManager on first access and caches it.
 */
using System.Collections.Generic;
using UnityEngine;
using DBaccessor;
using Message;

namespace Tiger.OutGame {
    /// <summary>
    /// チュートリアルの説明ページデータクラス
    /// </summary>
    public class FeatureTutorial {

        /// <summary>
        /// MASETER(FEATURES_RELEASE_TUTORIAL_INFO)のUid
        /// </summary>
        private uint _uid = 0;

        /// <summary>
        /// 説明ページコンテンツ
        /// </summary>
        private Content[] _contents;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="uid">MASETERの機能解放チュートリアルUid</param>
        public FeatureTutorial(uint uid) {
            // If the DB entry's uid differs from the one requested, the constructor returns early,
            // leaving _uid at 0 (so IsValid is false) and _contents null.
            FEATURESRELEASETUTORIALINFO MasterFeaturesReleaseTutorialInfo = DBaccessor.DB.Instance.FeaturesReleaseTutorialInfo[uid];
            if (MasterFeaturesReleaseTutorialInfo.uid != uid)
                return;

            _uid = uid;
            var contentsList = new List<Content>();
            foreach (var contentData in MasterFeaturesReleaseTutorialInfo.contents) {
                // Contents with a zero title are dropped here, so the pages that remain are
                // numbered consecutively.
                if (contentData.title == 0)
                    continue;   //タイトル未指定が無効のデータ

                contentsList.Add(new Content(contentData));
            }
            _contents = contentsList.ToArray();
        }

        public uint Uid { get { return _uid; } }

        /// <summary>
        /// 解放してよいチュートリアルか？
        /// </summary>
        public bool IsValid { get { return _uid != 0; } }

        /// <summary>
        /// 総ページ数
        /// </summary>
        public int PageCount { get { return IsValid ? _contents.FindAll(c => c.IsValid).Length : 0; } }

        /// <summary>
        /// 説明ページコンテンツ取得
        /// </summary>
        /// <param name="pageNum"></param>
        /// <returns></returns>
        public Content GetContent(int pageNum) {
            // pageNum is 1-based; for example, with 3 pages, 1 to 3 map to indexes 0 to 2, while 0
            // or 4 returns null.
            if (!IsValid || pageNum <= 0 || pageNum > PageCount)
                return null;    //無効OR範囲外

            return _contents[pageNum - 1];
        }

        /// <summary>
        /// MASTERの説明ページ毎データの管理クラス
        /// </summary>
        public class Content {
            /// <summary>
            /// MASTERのデータ
            /// </summary>
            private FEATURESRELEASETUTORIALINFO_CONTENTS _data;

            /// <summary>
            /// 文言マネージャーから貰った説明タイトル用文字列
            /// </summary>
            private string _title = null;

            /// <summary>
            /// 画像リソースキャッシュ
            /// </summary>
            private UnityEngine.UI.Image _captionImage = null;

            /// <summary>
            /// 文言マネージャーから貰ったキャプション用文字列
            /// </summary>
            private string _captionText = null;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="data"></param>
            public Content(FEATURESRELEASETUTORIALINFO_CONTENTS data) {
                // The entry is kept as given; strings are only resolved when the Title and
                // CaptionText properties are read.
                _data = data;
            }

            /// <summary>
            /// 解放してよいチュートリアルページか？
            /// </summary>
            public bool IsValid { get { return _data.title != 0; } }

            /// <summary>
            /// 画像コンテンツか？
            /// </summary>
            public bool IsImageContent { get { return _data.image != 0; } }

            /// <summary>
            /// タイトル文字列
            /// </summary>
            public string Title {
                get {
                    // Only a non-empty message is cached; an empty one is looked up again on each
                    // access.
                    if (_title.IsNullOrEmpty()) {
                        _title = MessageManager.Instance.GetMessage(_data.title);
                    }
                    return _title;
                }
            }

            /// <summary>
            /// 画像リソースのUid
            /// </summary>
            public uint ImageResUid { get { return _data.image; } }

            /// <summary>
            /// キャプション文字列
            /// </summary>
            public string CaptionText {
                get {
                    // Image pages never look up a caption and return null.
                    if(!IsImageContent && _captionText.IsNullOrEmpty()) {
                        _captionText = MessageManager.Instance.GetMessage(_data.caption);
                    }
                    return _captionText;
                }
            }
        }
    }
}
