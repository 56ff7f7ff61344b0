/*
 * WebView subclass that stores string content settings and a string callback, and relays
 * navigation, error and toolbar-button signals as its own events. At construction, each instance
 * subscribes to WebBarButtonEvent from the container's event aggregator and turns "FWD", "BACK"
 * and "REFRESH" payloads into GoForwardRequested, GoBackRequested and RefreshRequested, raised on
 * the main thread. The public Raise methods pass navigation and error data through protected
 * virtual handlers to IsNavigating, IsNavigated and OnError. The callback can be set by binding
 * WebAction or by calling RegisterAction; both write the same private field, which InvokeAction
 * calls.
 */
using System;
using Xamarin.Forms;
using Prism.Events;
using Prism.Mvvm;
using Microsoft.Practices.Unity;

namespace SyteTra.Core.Controls
{
  public class HybridWebView : WebView
  {
    
    public static readonly BindableProperty SourceProperty = BindableProperty.Create(
        "Source", typeof(string), typeof(HybridWebView), null, BindingMode.TwoWay);

    public string Source
    {
      get { return (string)GetValue(SourceProperty); }
      set
      {
        // Ordinal comparison, so a value that differs only in case counts as a change.
        if(String.Equals(Source, value, StringComparison.Ordinal))
          return;

        SetValue(SourceProperty, value);
        OnPropertyChanged(nameof(Source));
      }
    }

    public static readonly BindableProperty UriProperty = BindableProperty.Create(
            "Uri", typeof(string), typeof(HybridWebView), null, BindingMode.TwoWay);

    public string Uri
    {
      get { return (string)GetValue(UriProperty); }
      set
      {
        if(String.Equals(Uri, value, StringComparison.Ordinal))
          return;
        SetValue(UriProperty, value);
        OnPropertyChanged(nameof(Uri));
      }
    }

    public static readonly BindableProperty HtmlContentProperty = BindableProperty.Create(
        "HtmlContent", typeof(string), typeof(HybridWebView), null, BindingMode.TwoWay);

    public string HtmlContent
    {
      get { return (string)GetValue(HtmlContentProperty); }
      set
      {
        if(String.Equals(HtmlContent, value, StringComparison.Ordinal))
          return;
        SetValue(HtmlContentProperty, value);
        OnPropertyChanged(nameof(HtmlContent));
      }
    }

    public static readonly BindableProperty WebActionProperty = BindableProperty.Create(
        propertyName: "WebAction", returnType: typeof(Action<string>), declaringType: typeof(HybridWebView), defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnWebActionChanged);

    public Action<string> WebAction
    {
      get { return (Action<string>)GetValue(WebActionProperty); }
      set
      {
        if(object.Equals(WebAction, value))
          return;
        SetValue(WebActionProperty, value);
        OnPropertyChanged(nameof(WebAction));
      }
    }

    /// <summary>
    /// Single slot for the callback: whichever ran last, a WebAction change or RegisterAction,
    /// wins. Cleanup clears only this field, not the bindable WebAction value.
    /// </summary>
    private Action<string> action;

    private static void OnWebActionChanged(BindableObject bindable, object oldValue, object newValue)
    {
      ((HybridWebView)bindable).action = (Action<string>)newValue;
    }

    /* NAVIGAION EVENTS HANDELED BY MASTER PAGE */
    public new event EventHandler<WebNavigatingEventArgs> IsNavigating;
    public new event EventHandler<WebNavigatedEventArgs> IsNavigated;

    /* ERROR EVENTS HANDELED BY MASTER PAGE */
    public new event EventHandler<string> OnError;

    /* NAVIGATION BUTTON EVENTS HANDELED BY MASTER PAGE */
    public event EventHandler GoForwardRequested;
    public event EventHandler GoBackRequested;
    public event EventHandler RefreshRequested;

    /// <summary>
    /// Resolved from the container during field initialisation, before the constructor body
    /// subscribes with it.
    /// </summary>
    private IEventAggregator _evt = CoreApp.Container.Resolve<IEventAggregator>();

    public HybridWebView()
    {
      _evt.GetEvent<WebBarButtonEvent>().Subscribe(type => {
              // Matching ignores case through ToUpper, and any other payload is ignored.
              switch (type.ToUpper())
              {
                  case "FWD":
                      try
                      {
                          // The catch covers only the queuing of the call; the handler itself runs
                          // later on the main thread, outside this try.
                          Device.BeginInvokeOnMainThread(() => GoForwardRequested?.Invoke(this, new EventArgs()));
                      }
                      catch
                      {
                          // ignored
                      }
                      break;
                  case "BACK":
                      try
                      {
                          Device.BeginInvokeOnMainThread(() => GoBackRequested?.Invoke(this, new EventArgs()));
                      }
                      catch
                      {
                          // ignored
                      }
                      break;
                  case "REFRESH":
                      try
                      {
                          Device.BeginInvokeOnMainThread(() => RefreshRequested?.Invoke(this, new EventArgs()));
                      }
                      catch
                      {
                          // ignored
                      }
                      break;
              }
          }
      );
    }

    public void RegisterAction(Action<string> callback)
    {
      action = callback;
    }

    public void Cleanup()
    {
      action = null;
    }

    public void InvokeAction(string data)
    {
      // Does nothing when no callback is set or the data is null.
      if (action == null || data == null)
      {
        return;
      }

      action(data);
    }

    protected virtual void OnNavigatedEvent(object sender, WebNavigatedEventArgs args)
    {
      // sender = carrier object
      // args = contains event data
      IsNavigated?.Invoke(sender, args);
    }

    protected virtual void OnNavigatingEvent(object sender, WebNavigatingEventArgs args)
    {
      // sender = carrier object
      // args = contains event data
      IsNavigating?.Invoke(sender, args);
    }

    protected virtual void OnErrorEvent(object sender, string args)
    {
      // Blank messages and any message containing "-999" are dropped; every other message is
      // forwarded to OnError.
      if (String.IsNullOrWhiteSpace(args))
        return;
      if (!args.Contains("-999"))
        OnError?.Invoke(sender, args);
    }

    /// <summary>
    /// These public entry points route through the protected virtual On methods, so a subclass can
    /// change the forwarding by overriding them.
    /// </summary>
    public void RaiseNavigatedEvent(object sender, WebNavigatedEventArgs args)
    {
      OnNavigatedEvent(sender, args);
    }

    public void RaiseNavigatingEvent(object sender, WebNavigatingEventArgs args)
    {
      OnNavigatingEvent(sender, args);
    }

    public void RaiseOnErrorEvent(object sender, string args)
    {
      OnErrorEvent(sender, args);
    }
  }
}
