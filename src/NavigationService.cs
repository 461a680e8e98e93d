/*
 * Adapts WPF's NavigationService to INavigationService: strings become relative-or-absolute Uris,
 * and Back does nothing when there is no back history.
 */
using System;
using System.Windows.Navigation;

namespace Elmevik.Automation.Test.Tool
{
	public class NavigationService : INavigationService
	{
		private readonly System.Windows.Navigation.NavigationService service;

		public NavigationService(System.Windows.Navigation.NavigationService service)
		{
			this.service = service;
		}

		public void Navigate(string uri)
		{
			service.Navigate(new Uri(uri, UriKind.RelativeOrAbsolute));
		}

		public void Back()
		{
			if (service.CanGoBack)
			{
				service.GoBack();
			}
		}
	}
}
