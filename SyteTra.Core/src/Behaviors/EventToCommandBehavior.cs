using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace SyteTra.Core.Behaviors
{
    /// <summary>
    /// Runs Command when the attached view raises the event named by EventName, e.g.
    /// EventName="TextChanged" Command="{Binding ChangedCommand}". The command gets the event's
    /// arguments as its parameter. Bindings resolve against the view's BindingContext.
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        private EventInfo eventInfo;
        private Delegate eventHandler;

        protected override void OnAttachedTo(View view)
        {
            base.OnAttachedTo(view);

            if (string.IsNullOrEmpty(EventName))
                return;

            // Static events (CustomDateEntryView.DateChanged) are found and hooked the same way.
            eventInfo = view.GetType().GetRuntimeEvent(EventName);
            if (eventInfo == null)
                throw new ArgumentException(string.Format("EventToCommandBehavior: {0} has no event {1}", view.GetType().Name, EventName));

            // OnEvent takes (object, object), so it fits any handler type whose arguments are
            // reference types.
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            eventHandler = method.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(view, eventHandler);
        }

        protected override void OnDetachingFrom(View view)
        {
            if (eventHandler != null)
                eventInfo.RemoveEventHandler(view, eventHandler);

            eventHandler = null;
            eventInfo = null;

            base.OnDetachingFrom(view);
        }

        private void OnEvent(object sender, object eventArgs)
        {
            if (Command == null)
                return;

            if (Command.CanExecute(eventArgs))
                Command.Execute(eventArgs);
        }
    }
}
