using System.Collections;
using UnityEngine;

namespace Tiger.OutGame
{
	/// <summary>
	/// Root of the Result scene. Holds the result panels and the button groups; each panel names the
	/// panel that follows it and the buttons shown under it.
	/// </summary>
	public class ResultControl : MonoBehaviour
	{
		[SerializeField]
		private ResultPanelBase _stageResultPanel;
		[SerializeField]
		private ResultPanelBase _pvpResultPanel;
		[SerializeField]
		private ResultPanelBase _firstClearPanel;
		[SerializeField]
		private ResultPanelBase _itemResultPanel;
		[SerializeField]
		private ResultPanelBase _eventResultPanel;

		[SerializeField]
		private CompositeAnimatorGroup _nextGroup;
		[SerializeField]
		private CompositeAnimatorGroup _retryFinishGroup;
		[SerializeField]
		private ButtonAdapter _retryButton;

		private ResultPanelBase _current;

		public ResultPanelBase FirstClearPanel { get { return _firstClearPanel; } }
		public ResultPanelBase ItemResultPanel { get { return _itemResultPanel; } }
		public ResultPanelBase EventResultPanel { get { return _eventResultPanel; } }
		public CompositeAnimatorGroup NextGroup { get { return _nextGroup; } }
		public CompositeAnimatorGroup RetryFinishGroup { get { return _retryFinishGroup; } }
		public ButtonAdapter RetryButton { get { return _retryButton; } }

		public bool NeedFirstClearResult { get { return ResultData.current.IsFirstClear; } }
		public bool NeedEventResult { get { return ResultData.current.EventResult != null; } }

		public ResultPanelBase CurrentPanel { get { return _current; } }

		void Start()
		{
			var first = ResultData.current.IsPvp ? _pvpResultPanel : _stageResultPanel;
			if (first != null)
			{
				StartCoroutine(ShowPanel(first));
			}
		}

		/// <summary>
		/// The next button: hides the shown panel and shows the one it names.
		/// </summary>
		public void OnNext()
		{
			if (_current == null)
			{
				return;
			}
			var next = _current.GetNextPanel(this);
			if (next != null)
			{
				StartCoroutine(ShowPanel(next));
			}
		}

		private IEnumerator ShowPanel(ResultPanelBase panel)
		{
			if (_current != null)
			{
				var buttons = _current.GetButtonAnimator(this);
				if (buttons != null)
				{
					buttons.FadeOut();
				}
				yield return _current.Hide();
			}
			_current = panel;
			yield return panel.Show();
			var animator = panel.GetButtonAnimator(this);
			if (animator != null)
			{
				animator.FadeIn();
			}
		}
	}
}
