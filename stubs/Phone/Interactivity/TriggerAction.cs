// Stand-in for System.Windows.Interactivity's TriggerAction and TriggerAction<T> (Blend SDK):
// an action attached to an element, invoked by a trigger. Its bindings read the data context of
// the element it is attached to.
namespace System.Windows.Interactivity
{
    using System.Linq;

    public abstract class TriggerAction : DependencyObject
    {
        private DependencyObject associated;

        /// <summary>The element the action's trigger is attached to.</summary>
        internal DependencyObject Associated
        {
            get
            {
                return associated;
            }

            set
            {
                if (Mentor != null)
                {
                    Mentor.Mentored.Remove(this);
                }

                associated = value;
                Mentor = value as FrameworkElement;
                if (Mentor != null)
                {
                    Mentor.Mentored.Add(this);
                }

                foreach (var binding in Bindings.ToList())
                {
                    binding.Refresh();
                }
            }
        }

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
