// Stand-in for System.Windows.Interactivity (Blend SDK): triggers attached to an element through
// Interaction.Triggers, the event trigger, and the actions a trigger invokes. An action's bindings
// read the data context of the element it is attached to.
namespace System.Windows.Interactivity
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Markup;

    public abstract class TriggerAction : DependencyObject
    {
        internal DependencyObject Associated { get; set; }

        /// <summary>Called by a trigger when it fires.</summary>
        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

        /// <summary>Attaches the action to the element its trigger is attached to.</summary>
        internal void Attach(DependencyObject element)
        {
            Associated = element;
            var mentor = element as FrameworkElement;
            if (mentor != null)
            {
                Mentor = mentor;
                mentor.Mentored.Add(this);
                foreach (var binding in Bindings.ToArray())
                {
                    binding.Refresh();
                }
            }
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected T AssociatedObject
        {
            get { return Associated as T; }
        }
    }

    /// <summary>The actions of a trigger.</summary>
    public sealed class TriggerActionCollection : Collection<TriggerAction>
    {
        private readonly TriggerBase owner;

        internal TriggerActionCollection(TriggerBase owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, TriggerAction item)
        {
            base.InsertItem(index, item);
            if (owner.AssociatedObject != null)
            {
                item.Attach(owner.AssociatedObject);
            }
        }
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : DependencyObject
    {
        private readonly TriggerActionCollection actions;

        protected TriggerBase()
        {
            actions = new TriggerActionCollection(this);
        }

        public TriggerActionCollection Actions
        {
            get { return actions; }
        }

        public DependencyObject AssociatedObject { get; private set; }

        /// <summary>Invokes every action with the parameter.</summary>
        protected void InvokeActions(object parameter)
        {
            foreach (var action in actions.ToArray())
            {
                action.CallInvoke(parameter);
            }
        }

        internal void Attach(DependencyObject element)
        {
            AssociatedObject = element;
            foreach (var action in actions)
            {
                action.Attach(element);
            }

            OnAttached();
        }

        protected virtual void OnAttached()
        {
        }
    }

    /// <summary>Fires its actions when the element it is attached to raises the named event (Loaded when none is named).</summary>
    public class EventTrigger : TriggerBase
    {
        public EventTrigger()
        {
            EventName = "Loaded";
        }

        public string EventName { get; set; }

        protected override void OnAttached()
        {
            var evt = AssociatedObject.GetType().GetEvent(EventName, BindingFlags.Public | BindingFlags.Instance);
            if (evt == null)
            {
                throw new XamlParseException("No event " + EventName + " on " + AssociatedObject.GetType().Name);
            }

            var fire = typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance);
            evt.AddEventHandler(AssociatedObject, Delegate.CreateDelegate(evt.EventHandlerType, this, fire));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }

    /// <summary>The triggers attached to elements.</summary>
    public sealed class TriggerCollection : Collection<TriggerBase>
    {
        private readonly DependencyObject owner;

        internal TriggerCollection(DependencyObject owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, TriggerBase item)
        {
            base.InsertItem(index, item);
            item.Attach(owner);
        }
    }

    public static class Interaction
    {
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            object triggers;
            if (!obj.AttachedValues.TryGetValue("Interaction.Triggers", out triggers))
            {
                triggers = new TriggerCollection(obj);
                obj.AttachedValues["Interaction.Triggers"] = triggers;
            }

            return (TriggerCollection)triggers;
        }
    }
}
