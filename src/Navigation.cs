/*
 * Base for view models that exposes back and navigate commands for binding, each a RelayCommand
 * built on first read and then reused. Both handlers act through the static
 * Navigator.CurrentNavigationService, not the instance NavigationService property, and do nothing
 * while that static is null.
 */
using System.Windows.Input;
using System.Windows;

namespace Elmevik.Automation.Test.Tool

{
public abstract class Navigation 
{
		private ICommand navigateBackCommand;

		private ICommand navigateCommand;

		public INavigationService NavigationService { get; set; }

		public ICommand NavigateBackCommand
		{
			get
			{
				if (this.navigateBackCommand == null)
				{
					this.navigateBackCommand = new RelayCommand(param => this.OnNavigateBackCommand());
				}

				return this.navigateBackCommand;
			}
		}

		public ICommand NavigateCommand
		{
			get
			{
				if (this.navigateCommand == null)
				{
					this.navigateCommand = new RelayCommand(param => this.OnNavigateCommand(param));
				}

				return this.navigateCommand;
			}
		}
		
		protected virtual void OnNavigateBackCommand()
		{
			if (Navigator.CurrentNavigationService != null)
			{
				Navigator.CurrentNavigationService.Back();
			}
		}

		protected virtual void OnNavigateCommand(object pageSource)
		{
			if (Navigator.CurrentNavigationService != null)
			{
				// The parameter is turned into text with ToString, so a null pageSource cannot be
				// passed here.
				Navigator.CurrentNavigationService.Navigate(pageSource.ToString());
			}
		}
	}
}
