/*
 * Collects library selectors by rule ID, skipping IDs the library cannot find. TryBuild wraps the
 * collected selectors in one CombineSelect and fails when none were added. AddRule returns the
 * builder so calls can be chained.
 */
using System.Collections.Generic;
using Tiger.InGame.ActorSelect;

namespace Tiger.InGame
{

public class TargetSelectBuilder
{

	private SelectorLibrary _library;


	private List<ISelectableActor> _selectors = new List<ISelectableActor>(5);




	public TargetSelectBuilder(SelectorLibrary library)
	{
		_library = library;
	}



	public void ClearRules()
	{
		_selectors.Clear();
	}



	public TargetSelectBuilder AddRule(uint targetRuleUid)
	{
		var selector = _library.Find(targetRuleUid);
		if (selector == null) return this;

		_selectors.Add(selector);

		return this;
	}



	public bool TryBuild(out ISelectableActor dstConbineSelector)
	{
		dstConbineSelector = null;

		if (null == _selectors || 0 >= _selectors.Count)
		{
			return false;
		}

		dstConbineSelector = new CombineSelect(_selectors);

		return true;
	}

}

}
