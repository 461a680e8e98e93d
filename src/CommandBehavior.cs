/*
 * Lets markup run a command when an arbitrary CLR event of a dependency object fires, looked up by
 * name at run time. The three attached properties live on the object itself, and only
 * RoutedEventName has a change callback, so only changing the event name hooks anything. When that
 * happens, OnRoutedEventNameChanged finds the event by reflection and attaches a handler from a
 * new EventHooker that keeps a reference to the object. Setting CommandToRun or CommandParameter
 * on its own hooks nothing. Each change of the name hooks a further EventHooker, so an object can
 * end up with several.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Elmevik.Automation.Test.Tool
{
    /// <summary>
    /// Attached properties that run CommandToRun, with CommandParameter, when the event named by
    /// RoutedEventName fires on the object they are set on.
    /// </summary>
    public static class CommandBehavior
    {
        /// <summary>
        /// The default is string.Empty, so an object that never sets the name gets no callback and
        /// no handler.
        /// </summary>
        public static readonly DependencyProperty RoutedEventNameProperty = DependencyProperty.RegisterAttached(
            "RoutedEventName",
            typeof(string),
            typeof(CommandBehavior),
            new PropertyMetadata(string.Empty, OnRoutedEventNameChanged));

        /// <summary>
        /// There is no change callback here, so setting a command hooks nothing.
        /// </summary>
        public static readonly DependencyProperty CommandToRunProperty = DependencyProperty.RegisterAttached(
            "CommandToRun",
            typeof(ICommand),
            typeof(CommandBehavior),
            new PropertyMetadata(null));

        /// <summary>
        /// The parameter is typed object, so a bound value of any type is stored as it is.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached(
            "CommandParameter",
            typeof(object),
            typeof(CommandBehavior),
            new PropertyMetadata(null));

        public static string GetRoutedEventName(DependencyObject obj)
        {
            return (string)obj.GetValue(RoutedEventNameProperty);
        }

        public static void SetRoutedEventName(DependencyObject obj, string value)
        {
            obj.SetValue(RoutedEventNameProperty, value);
        }

        public static ICommand GetCommandToRun(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommandToRunProperty);
        }

        public static void SetCommandToRun(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandToRunProperty, value);
        }

        public static object GetCommandParameter(DependencyObject obj)
        {
            return obj.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(DependencyObject obj, object value)
        {
            obj.SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Hooks a new EventHooker to the named event of the object; an unknown name hooks nothing.
        /// </summary>
        private static void OnRoutedEventNameChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            string eventName = (string)args.NewValue;
            // Null or empty names skip the lookup, because GetEvent throws on a null name. The
            // lookup is on the runtime type and matches the case of a public event, so "fired"
            // finds nothing on a type whose event is Fired.
            EventInfo eventInfo = string.IsNullOrEmpty(eventName) ? null : obj.GetType().GetEvent(eventName);
            if (eventInfo != null)
            {
                EventHooker hooker = new EventHooker();
                hooker.ObjectWithAttachedCommand = obj;
                // AddEventHandler throws if the delegate's type does not match the event's handler
                // type, so the hooker is given the EventInfo to build its handler from.
                eventInfo.AddEventHandler(obj, hooker.GetNewEventHandler(eventInfo));
            }
        }
    }
}
