using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

using System.Reflection;

namespace Elmevik.Automation.Test.Tool
{
    /// <summary>
    /// EventHooker is a class that creates an event handler that we can attach to
    /// some event in a control so we can tie the command's Execute into it.
    /// </summary>
    internal sealed class EventHooker
    {
        public DependencyObject ObjectWithAttachedCommand { get; set; }

        /// <summary>
        /// GetNewEventHandler  returns a new event handler based on the EventInfo specified.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public Delegate GetNewEventHandler(EventInfo info)
        {
            // OnEventRaised is looked up by name as a non-public instance method, so renaming it
            // or changing its parameters makes CreateDelegate fail. Its (object, EventArgs)
            // signature lets it bind to any handler type whose arguments derive from EventArgs.
            if (null == info.EventHandlerType)
            {
                // You'll hit this exception if you attempt to hookup a command for
                // a control event that doesn't exist.
                throw new ArgumentNullException("EventHandlerType is null.");
            }

            // Create a new delegate that maps OnEventRaised to the matching delegate that the 
            // event needs to hook up to.
            Delegate returnDelegate = Delegate.CreateDelegate(info.EventHandlerType, this,
                GetType().GetMethod("OnEventRaised", BindingFlags.Instance | BindingFlags.NonPublic));

            return returnDelegate;
        }

        /// <summary>
        /// This is the function that gets called whenever the attached delegate is called.  We'll
        /// check that the sender object has a ICommand attached to it and that the command is valid.
        /// If all of that checks out, then we'll call Command.Execute.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void OnEventRaised(object sender, EventArgs args)
        {
            // To make debugging a bit easier, create some local variables  so we don't have
            // to put this all on one line
            ICommand CommandToRun =
                (ICommand)(sender as DependencyObject).GetValue(CommandBehavior.CommandToRunProperty);

            // Both values are read from the sender, so the handler must be attached to a
            // DependencyObject; any other sender throws.
            object CommandParameter =
                (sender as DependencyObject).GetValue(CommandBehavior.CommandParameterProperty);

            // If the Command doesn't exist, just exit
            if (null != CommandToRun)
            {
                // CanExecute is not consulted here; Execute runs whenever a command is set.
                if (null != CommandParameter)
                {
                    CommandToRun.Execute(CommandParameter);
                }
                else
                {
                    CommandToRun.Execute(null);
                }

            }
        }
    }
}
