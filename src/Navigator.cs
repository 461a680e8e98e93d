/*
 * The attached property Navigator.Source links a Page to its INavigable view model. Setting it on
 * a Page subscribes PageLoaded and records the page's source if a NavigationService already
 * exists; on other objects it does nothing. When the page loads, the view model and the static
 * CurrentNavigationService each get a new wrapper over that page's NavigationService, so the
 * static follows the most recently loaded such page.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Elmevik.Automation.Test.Tool
{
	public static class Navigator 
	{
		public static Uri CurrentPageSource { get; set; }
		public static INavigationService CurrentNavigationService { get; set; }

		public static readonly DependencyProperty SourceProperty = DependencyProperty.RegisterAttached(
			"Source", 
			typeof(INavigable), 
			typeof(Navigator), 
			new PropertyMetadata(OnSourceChanged));

		public static INavigable GetSource(DependencyObject obj)
		{
			return (INavigable)obj.GetValue(SourceProperty);
		}

		public static void SetSource(DependencyObject obj, INavigable value)
		{
			obj.SetValue(SourceProperty, value);
		}

		private static void OnSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			if (obj is Page)
			{
				Page page = obj as Page;
				page.Loaded += PageLoaded;

				if (page.NavigationService != null)
				{
					CurrentPageSource = page.NavigationService.Source;
				}
			}
		}

		private static void PageLoaded(object sender, RoutedEventArgs args)
		{
			Page page = (Page)sender;

			INavigable viewModel = Navigator.GetSource(page);

			if (viewModel != null)
			{
				viewModel.NavigationService = new NavigationService(page.NavigationService);
			}

			CurrentNavigationService = new NavigationService(page.NavigationService);
		}
	}
}
