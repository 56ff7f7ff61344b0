/*
 * A base content view holding a bindable ParentContext value; the CLR setter and the change
 * callback share one equality check, so write-backs stop after one pass.
 */
using Xamarin.Forms;

namespace SyteTra.Core.Controls.Forms
{
    public class QuestionView : ContentView
    {
        public object ParentContext
        {
            get { return GetValue(ParentContextProperty); }
            set
            {
                // Skipping equal values stops the callback's write-back from raising
                // OnPropertyChanged again.
                if (object.Equals(ParentContext, value))
                    return;
                SetValue(ParentContextProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty ParentContextProperty =
            BindableProperty.Create(
            "ParentContext",
            typeof(object),
            typeof(SyteTraQuestionStackView),
            default(object),
            BindingMode.OneWay,
            propertyChanged: OnParentContextPropertyChanged);

        private static void OnParentContextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The comparison is by reference, and null new values are not written back.
            if (newValue != oldValue && newValue != null)
                (bindable as QuestionView).ParentContext = newValue;
        }
    }
}
