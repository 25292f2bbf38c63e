/*
 * Reads the list element at index into saveAs. An index outside the list is handled by the chosen
 * IndexHandling: Clamp and Wrap still succeed, and any other choice fails.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Actions
{
	[Category("✫ Blackboard/Lists")]
	public class PickListElementExtended<T> : ActionTask {

		[BlackboardOnly]
		[RequiredField]
		public BBParameter<List<T>> targetList;
		
		public BBParameter<int> index;
		public BBParameter<IndexHandling> indexHandling = IndexHandling.Failure;

		[BlackboardOnly]
		public BBParameter<T> saveAs;

		protected override string info {
			get {return string.Format("{0} = {1} [{2}]", saveAs, targetList, index);}
		}

		protected override void OnExecute(){

			// Catches both negative indices and indices at or past Count. With an empty list,
			// every index lands here.
			if (index.value < 0 || index.value >= targetList.value.Count)
			{
				switch (indexHandling.value)
				{
					case IndexHandling.Clamp:
						saveAs.value = targetList.value.GetClamp(index.value);
						EndAction(true);
						break;
					case IndexHandling.Wrap:
						saveAs.value = targetList.value.GetWrap(index.value);
						EndAction(true);
						break;
					// Failure, or any unlisted value, ends the action as failed and leaves saveAs
					// unchanged.
					default:
						EndAction(false);
						break;
				}
			}
			else
			{
				saveAs.value = targetList.value[index.value];
				EndAction(true);
			}
		}
	}
}
