/*
 * Holds a tab strip's items and the selected item, raising PropertyChanged when the selection
 * changes.
 */
using System.Collections.ObjectModel;

namespace Elmevik.Automation.Test.Tool
{
	public class TabViewModel : TabItemViewModel
	{
		public TabViewModel(ObservableCollection<TabItemViewModel> list)
		{
			this.TabItemList = list;
            // The list must hold at least one item, since the first one becomes the initial
            // selection.
            this.CurrentTabItem = this.TabItemList[0];
		}

		public ObservableCollection<TabItemViewModel> TabItemList
		{
			get;
			set;
		}

		private TabItemViewModel currentTabItem;
		public TabItemViewModel CurrentTabItem
		{
			get
			{
				return this.currentTabItem;
			}

			set
			{
				if (this.currentTabItem != value)
				{
					this.currentTabItem = value;
					this.OnPropertyChanged("CurrentTabItem");
				}
			}
		}
	}
}
