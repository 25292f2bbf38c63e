/*
 * Pushes one shared State to every child UIState and reports the largest child state count.
 */
using System.Linq;
using System.Collections.Generic;

public class GroupState : UIState
{
	public List<UIState> items = new List<UIState>();

	public override int StateCount
	{
		get
		{
			// Max throws InvalidOperationException when items is empty.
			return items.Max(x => x.StateCount);
		}
	}

	public override void RefreshUI()
	{
		foreach (UIState item in items)
		{
			item.State = State;
		}
	}
}
