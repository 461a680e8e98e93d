/*
 * View model for one tab, holding a display name and a destination Uri; DestinationPath raises
 * PropertyChanged only when a different Uri is assigned.
 */
using System;

namespace Elmevik.Automation.Test.Tool
{
	public class TabItemViewModel : ViewModelBase
	{
        public TabItemViewModel()
        {

        }

		public TabItemViewModel(string name, Uri destinationPath)
		{
			this.DisplayName = name;
			this.destinationPath = destinationPath;
		}

		private Uri destinationPath;
		public Uri DestinationPath
		{
			get
			{
				return this.destinationPath;
			}
			set
			{
				if (this.destinationPath != value)
				{
					this.destinationPath = value;
					this.OnPropertyChanged("DestinationPath");
				}
			}
		}
	}
}
