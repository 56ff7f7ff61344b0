/*
 * WebView subclass that adds a File string property, bindable two-way with a null default, whose
 * setter skips values ordinally equal to the current one; the class itself does no loading.
 */
using System;
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    public class SyteTraPDFViewer : WebView
    {
        public static readonly BindableProperty FileProperty = BindableProperty.Create(
            "File", typeof(string), typeof(SyteTraPDFViewer), null, BindingMode.TwoWay);

        public string File
        {
            get { return (string)GetValue(FileProperty); }
            set
            {
                if (String.Equals(File, value, StringComparison.Ordinal))
                    return;

                SetValue(FileProperty, value);
                OnPropertyChanged(nameof(File));
            }
        }
    }
}
