namespace Galnetix.Pattern
{
    using System;
    using System.Linq;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Reflection;

    /// <summary>
    /// The base view model class of MVVM, which need cleanup.
    /// </summary>
    public abstract class ViewModel : INotifyPropertyChanged, ICleanup
    {
        /// <summary>
        /// The view model is busy or not.
        /// </summary>
        private int isBusy;

        /// <summary>
        /// The object which is used to lock is busy field.
        /// </summary>
        private object isBusyLocker = new object();
        
        /// <summary>
        /// The property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The navigate param stored in view model before navigatin.
        /// </summary>
        public object NavigateParam
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is in design time.
        /// </summary>
        public bool IsInDesignMode
        {
            get
            {
                return DesignerProperties.IsInDesignTool;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the view model is busy.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                lock (isBusyLocker)
                {
                    // isBusy is a counter, not a flag. Two busy requests and one free leave it at
                    // 1, so IsBusy stays true.
                    return this.isBusy > 0;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModel"/> class.
        /// </summary>
        public ViewModel()
        {
            // Overrides run before the derived constructor body, so they must not depend on state
            // that body sets.
            RegisterCommands();
        }

        /// <summary>
        /// Make current view mode busy.
        /// </summary>
        protected virtual void RequestBusySignal()
        {
            lock (isBusyLocker)
            {
                // Every request raises the IsBusy change, even when already busy, and each must be
                // matched by one RequestFreeSignal.
                this.isBusy++;
                // Raised while the lock is held. Handlers run on the calling thread, and other
                // threads reading IsBusy wait until they return.
                NotifyPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Make current view mode free.
        /// </summary>
        protected virtual void RequestFreeSignal()
        {
            lock (isBusyLocker)
            {
                // Extra free requests are ignored without notification, so the count never goes
                // below zero.
                if (this.isBusy > 0)
                {
                    this.isBusy--;
                    NotifyPropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Cleanups the view model instance.
        /// </summary>
        public virtual void Cleanup()
        {
        }

        /// <summary>
        /// Registers commands here in derived class.
        /// </summary>
        protected virtual void RegisterCommands()
        {
        }

        /// <summary>
        /// Notify property changed with single property name.
        /// </summary>
        /// <param name="propertyName">One property name.</param>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Notify property changed with multiple property names.
        /// </summary>
        /// <param name="propertyNames">Multiple property names seperated by comma.</param>
        protected virtual void NotifyPropertyChanged(params string[] propertyNames)
        {
            // A null array throws, and an empty array raises nothing.
            if (propertyNames == null)
            {
                throw new ArgumentNullException("Property names cannot be null!");
            }

            // Each name is raised as a separate event, in array order.
            foreach (string name in propertyNames)
            {
                NotifyPropertyChanged(name);
            }
        }

        /// <summary>
        /// Notify property changed with strongly typed property names defined in lambda expression.
        /// </summary>
        /// <param name="lambdaExpression">The lambda expression which defines property name (the last member of the property access chain).</param>
        protected virtual void NotifyPropertyChanged(Expression<Func<object>> lambdaExpression)
        {
            // The name is used as returned, even when extraction failed, so a notification is
            // still raised.
            string propertyName = ExtractPropertyName(lambdaExpression);
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Extracts the name of the property from lambda expression.
        /// </summary>
        /// <param name="lambdaExpression">The lambda expression which defines property name (the last member of the property access chain).</param>
        /// <returns>
        /// The name of last member of the property access chain.
        /// </returns>
        protected virtual string ExtractPropertyName(Expression<Func<object>> lambdaExpression)
        {
            string propertyName = string.Empty;

            // Every failure below, including the exceptions thrown here, is swallowed by the empty
            // catch, and the initial empty name is returned.
            try
            {
                if (lambdaExpression == null)
                {
                    throw new ArgumentNullException("Lambda expression cannot be null!");
                }

                var body = lambdaExpression.Body;
                // Func<object> boxes value-type properties, so () => Count with an int Count
                // arrives wrapped in a Convert node.
                var convertExpression = body as UnaryExpression;
                if (convertExpression != null && convertExpression.NodeType == ExpressionType.Convert)
                {
                    body = convertExpression.Operand;
                }

                // Only member access is accepted. Method calls, constants and fields are rejected.
                var ownerPropertyExpression = body as MemberExpression;
                if (ownerPropertyExpression == null)
                {
                    throw new ArgumentException("Lambda expression's member cannot be null!", "Galnetix.Pattern");
                }

                var property = ownerPropertyExpression.Member as PropertyInfo;
                if (property == null)
                {
                    throw new ArgumentException("Property of lambda expression's member cannot be null!", "Galnetix.Pattern");
                }

                // Non-public getters count too. A write-only property has no getter, and the
                // resulting exception is swallowed as well.
                var getMethod = property.GetGetMethod(true);
                if (getMethod.IsStatic)
                {
                    throw new ArgumentException("Property of lambda expression's member cannot be static!", "Galnetix.Pattern");
                }

                // Only the last member of a chain is used, so () => Order.Total yields "Total".
                propertyName = ownerPropertyExpression.Member.Name;
            }
            catch 
            {
            }

            return propertyName;
        }
    }
}
