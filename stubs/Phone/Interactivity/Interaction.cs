// Stand-in for System.Windows.Interactivity (Blend SDK): the triggers attached to an element
// (Interaction.Triggers in XAML) and EventTrigger, which runs its actions when the element raises
// the named event (Loaded by default).
namespace System.Windows.Interactivity
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows.Markup;

    public static class Interaction
    {
        private static readonly ConditionalWeakTable<DependencyObject, TriggerCollection> triggers = new ConditionalWeakTable<DependencyObject, TriggerCollection>();

        /// <summary>The triggers of the element; a trigger added here is attached to it.</summary>
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            return triggers.GetValue(obj, element => new TriggerCollection(element));
        }
    }

    public sealed class TriggerCollection : Collection<TriggerBase>
    {
        private readonly DependencyObject associated;

        internal TriggerCollection(DependencyObject associated)
        {
            this.associated = associated;
        }

        protected override void InsertItem(int index, TriggerBase item)
        {
            base.InsertItem(index, item);
            item.Attach(associated);
        }

        protected override void SetItem(int index, TriggerBase item)
        {
            this[index].Detach();
            base.SetItem(index, item);
            item.Attach(associated);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (TriggerBase trigger in this)
            {
                trigger.Detach();
            }

            base.ClearItems();
        }
    }

    /// <summary>The actions of a trigger; each takes the trigger's element as its own.</summary>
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
            item.Associated = owner.Associated;
        }

        protected override void SetItem(int index, TriggerAction item)
        {
            this[index].Associated = null;
            base.SetItem(index, item);
            item.Associated = owner.Associated;
        }

        protected override void RemoveItem(int index)
        {
            this[index].Associated = null;
            base.RemoveItem(index);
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

        internal DependencyObject Associated { get; private set; }

        /// <summary>
        /// Attaches even while the trigger is already attached to another element, with no check on
        /// the trigger or its actions. Blend's TriggerBase throws InvalidOperationException when
        /// one instance is hosted a second time.
        /// </summary>
        internal void Attach(DependencyObject element)
        {
            Associated = element;
            foreach (TriggerAction action in actions)
            {
                action.Associated = element;
            }

            OnAttached();
        }

        internal void Detach()
        {
            OnDetaching();
            foreach (TriggerAction action in actions)
            {
                action.Associated = null;
            }

            Associated = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        /// <summary>Invokes every action, in order, with the parameter.</summary>
        protected void InvokeActions(object parameter)
        {
            // Runs the actions directly. Blend's TriggerBase first raises PreviewInvoke and skips
            // the actions when a handler cancels it.
            foreach (TriggerAction action in actions.ToArray())
            {
                action.CallInvoke(parameter);
            }
        }
    }

    public class EventTrigger : TriggerBase
    {
        private static readonly MethodInfo OnEventMethod = typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance);

        private string eventName = "Loaded";

        private EventInfo hookedEvent;

        private Delegate hookedHandler;

        /// <summary>
        /// The event source is always the associated element. This EventTrigger has no SourceName
        /// or SourceObject, which Blend's EventTrigger offers for listening on another object.
        /// </summary>
        private DependencyObject hookedSource;

        /// <summary>The name of the element's event that fires the trigger.</summary>
        public string EventName
        {
            get
            {
                return eventName;
            }

            set
            {
                Unhook();
                eventName = value;
                Hook();
            }
        }

        protected override void OnAttached()
        {
            Hook();
        }

        protected override void OnDetaching()
        {
            Unhook();
        }

        private void Hook()
        {
            if (Associated == null || string.IsNullOrEmpty(eventName))
            {
                return;
            }

            EventInfo info = Associated.GetType().GetEvent(eventName);
            if (info == null)
            {
                throw new ArgumentException("The element has no event " + eventName + ".");
            }

            hookedHandler = Delegate.CreateDelegate(info.EventHandlerType, this, OnEventMethod);
            info.AddEventHandler(Associated, hookedHandler);
            hookedEvent = info;
            hookedSource = Associated;
        }

        private void Unhook()
        {
            if (hookedEvent != null)
            {
                hookedEvent.RemoveEventHandler(hookedSource, hookedHandler);
                hookedEvent = null;
                hookedHandler = null;
                hookedSource = null;
            }
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }
}
