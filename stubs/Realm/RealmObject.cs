// Stand-in for Realm's RealmObject and [PrimaryKey] (object database, not served here): plain objects that
// announce their changes; a get-only IList<T> property starts as an empty list, as the Realm weaver makes it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Realms
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    public class RealmObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected RealmObject()
        {
            // Fill each get-only auto-property of type IList<T> with an empty List<T>, so callers add to it
            // and Newtonsoft fills it when reading.
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var type = property.PropertyType;
                if (property.CanWrite || !type.IsGenericType || type.GetGenericTypeDefinition() != typeof(IList<>))
                    continue;
                var field = property.DeclaringType.GetField($"<{property.Name}>k__BackingField",
                    BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null && field.GetValue(this) == null)
                    field.SetValue(this, Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GetGenericArguments())));
            }
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        internal static PropertyInfo PrimaryKeyOf(Type type) =>
            type.GetProperties().FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute), true));
    }
}
