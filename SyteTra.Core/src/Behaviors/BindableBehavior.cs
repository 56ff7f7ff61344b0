/*
 * Generic Xamarin.Forms behavior base that remembers the element it is attached to and keeps its
 * own BindingContext in step with that element's. This lets bindable properties declared on
 * subclasses resolve against the page's view model. Attaching copies the current context and
 * subscribes to its changes, and detaching unsubscribes.
 */
using System;
using Xamarin.Forms;

namespace SyteTra.Core.Behaviors
{
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {
        T associatedObject;
        public T AssociatedObject
        {
            get { return associatedObject; }
            private set
            {
                if (object.Equals(associatedObject, value))
                    return;

                associatedObject = value;
                OnPropertyChanged();
            }
        }

        protected override void OnAttachedTo(T visualElement)
        {
            base.OnAttachedTo(visualElement);

            this.AssociatedObject = visualElement;
            if (visualElement.BindingContext != null)
                this.BindingContext = visualElement.BindingContext;

            visualElement.BindingContextChanged += OnBindingContextChanged;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnDetachingFrom(T view)
        {
            view.BindingContextChanged -= OnBindingContextChanged;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // AssociatedObject is set before the context is copied in OnAttachedTo, so this read
            // finds the element when that assignment raises the change.
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
