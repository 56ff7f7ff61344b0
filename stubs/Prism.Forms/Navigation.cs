// Stands in for Prism.Navigation (Prism for Xamarin.Forms): the navigation service contract, its parameters and the navigation-aware interfaces.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        /// <summary>
        /// "/A/B/C" replaces the main page with the chain A, B, C; "B?key=value" goes from the page this service
        /// belongs to; query values are added to the parameters the new page receives.
        /// </summary>
        Task NavigateAsync(string name, NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        /// <summary>Leaves the current page (the top modal page, if any); false when there is nothing to go back to.</summary>
        Task<bool> GoBackAsync(NavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
    }

    /// <summary>Key/value pairs in the order added; the indexer gives the first value of a key, or null.</summary>
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public object this[string key]
        {
            get { return _entries.FirstOrDefault(e => e.Key == key).Value; }
        }

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key)
        {
            return _entries.Any(e => e.Key == key);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(NavigationParameters parameters);

        void OnNavigatedTo(NavigationParameters parameters);
    }

    public interface INavigatingAware
    {
        void OnNavigatingTo(NavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware, INavigatingAware
    {
    }

    /// <summary>Implemented by a MasterDetailPage: whether its drawer stays open after a navigation from it.</summary>
    public interface IMasterDetailPageOptions
    {
        bool IsPresentedAfterNavigation { get; }
    }
}
