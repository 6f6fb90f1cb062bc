// Replacement for the AiForms.Layouts package (not served by NuGet here): RepeatableWrapLayout makes one child per item.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace AiForms.Layouts
{
    public class RepeatableWrapLayout : WrapLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(RepeatableWrapLayout), null,
                propertyChanged: (b, o, n) => ((RepeatableWrapLayout)b).ItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(RepeatableWrapLayout), null,
                propertyChanged: (b, o, n) => ((RepeatableWrapLayout)b).Rebuild());

        void ItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            if (oldItems is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnCollectionChanged;
            }
            if (newItems is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnCollectionChanged;
            }
            Rebuild();
        }

        void Rebuild()
        {
            Children.Clear();
            if (GetValue(ItemsSourceProperty) is IEnumerable items && GetValue(ItemTemplateProperty) != null)
            {
                foreach (var item in items)
                {
                    Children.Add(Create(item));
                }
            }
        }

        View Create(object item)
        {
            var view = (View)((DataTemplate)GetValue(ItemTemplateProperty)).CreateContent();
            view.BindingContext = item;
            return view;
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset || GetValue(ItemTemplateProperty) == null
                || (e.OldItems != null && e.OldStartingIndex < 0) || (e.NewItems != null && e.NewStartingIndex < 0))
            {
                Rebuild();
                return;
            }
            var removed = new List<View>();
            for (var i = 0; e.OldItems != null && i < e.OldItems.Count; i++)
            {
                removed.Add(Children[e.OldStartingIndex]);
                Children.RemoveAt(e.OldStartingIndex);
            }
            for (var i = 0; e.NewItems != null && i < e.NewItems.Count; i++)
            {
                var move = e.Action == NotifyCollectionChangedAction.Move;
                Children.Insert(e.NewStartingIndex + i, move ? removed[i] : Create(e.NewItems[i]));
            }
        }
    }
}
