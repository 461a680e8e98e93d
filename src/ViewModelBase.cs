/*
 * Base for view models that joins Navigation's commands with INotifyPropertyChanged and
 * INavigable, and declares the two navigation interfaces used across the tool.
 */
using System.ComponentModel;

namespace Elmevik.Automation.Test.Tool
{
	public abstract class ViewModelBase : Navigation, INotifyPropertyChanged, INavigable 
    {
		protected ViewModelBase() { }

		public virtual string DisplayName { get; protected set; }

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			// Copying the event to a local before the null check keeps a concurrent unsubscribe
			// from leaving a null delegate to invoke.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{ 
				var e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}
    }

    /// <summary>
    /// 导航接口
    /// </summary>
    public interface INavigable
    {
        INavigationService NavigationService { get; set; }
    }

    /// <summary>
    /// 导航服务
    /// </summary>
    public interface INavigationService
    {
        void Navigate(string uri);

        void Back();
    }
}
