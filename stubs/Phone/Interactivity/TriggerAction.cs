// Stand-in for System.Windows.Interactivity's TriggerAction and TriggerAction<T> (Blend SDK):
// an action attached to an element, invoked by a trigger.
namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : DependencyObject
    {
        internal DependencyObject Associated { get; set; }

        /// <summary>Called by a trigger when it fires.</summary>
        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected T AssociatedObject
        {
            get { return Associated as T; }
        }
    }
}
