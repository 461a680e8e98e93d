/*
 * Fires a plain CLR event on a dependency object that has CommandBehavior attached, and checks
 * that the command receives the parameter. The command and parameter are set before the event
 * name, and it is the event name that hooks the handler.
 */
using System;
using System.Windows;
using Elmevik.Automation.Test.Tool;
using Xunit;

namespace ATT.Tests
{
    public class WpfTests
    {
        private class Clicker : DependencyObject
        {
            public event EventHandler Fired;

            public void Fire()
            {
                // Fired is null unless something was hooked, so a failed hook shows up as an
                // exception here.
                Fired(this, EventArgs.Empty);
            }
        }

        [Fact]
        public void CommandBehaviorRunsTheCommandWithItsParameterWhenTheNamedEventFires()
        {
            object received = null;
            Clicker clicker = new Clicker();
            // The command only records the parameter it is given, so the assertion can see exactly
            // what was passed.
            CommandBehavior.SetCommandToRun(clicker, new RelayCommand(parameter => received = parameter));
            CommandBehavior.SetCommandParameter(clicker, "photo 1");
            CommandBehavior.SetRoutedEventName(clicker, "Fired");
            // Mono's WindowsBase keeps the value but runs no change callback: run it as WPF's
            // property system does on that change.
            CommandBehavior.RoutedEventNameProperty.DefaultMetadata.PropertyChangedCallback(clicker,
                new DependencyPropertyChangedEventArgs(CommandBehavior.RoutedEventNameProperty, string.Empty, "Fired"));

            clicker.Fire();

            Assert.Equal("photo 1", received);
        }
    }
}
