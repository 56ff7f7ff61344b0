// Stands in for Prism.Mvvm (Prism for Xamarin.Forms): BindableBase and the ViewModelLocator attached property.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

[assembly: InternalsVisibleTo("Prism.Unity.Forms")]

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Setting AutowireViewModel to true on a view makes its view model by name: X.Views.YPage gives
    /// X.ViewModels.YPageViewModel, X.Views.YView gives X.ViewModels.YViewModel, looked up in the view's assembly.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false,
                propertyChanged: OnAutowireViewModelChanged);

        public static bool GetAutowireViewModel(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        /// <summary>Makes a view model of the given type for the given view; set by PrismApplication.</summary>
        internal static Func<Element, Type, object> ViewModelFactory;

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bool)newValue || ViewModelFactory == null) return;

            var viewType = bindable.GetType();
            var viewModelName = viewType.FullName.Replace(".Views.", ".ViewModels.")
                + (viewType.Name.EndsWith("View") ? "Model" : "ViewModel");
            var viewModelType = viewType.Assembly.GetType(viewModelName);
            if (viewModelType != null)
                bindable.BindingContext = ViewModelFactory(bindable as Element, viewModelType);
        }
    }
}
