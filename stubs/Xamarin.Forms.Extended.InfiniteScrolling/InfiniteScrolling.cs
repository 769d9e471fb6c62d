// Stand-in for the Xamarin.Forms.Extended.InfiniteScrolling package: a collection that loads its next page on
// request, and a ListView behaviour that asks for it when the last row appears.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    interface IInfiniteScrollLoader
    {
        bool CanLoadMore { get; }
        Task LoadMoreAsync();
    }

    public class InfiniteScrollCollection<T> : ObservableCollection<T>, IInfiniteScrollLoader
    {
        Task _loading;

        public Func<Task<IEnumerable<T>>> OnLoadMore { get; set; }
        public Func<bool> OnCanLoadMore { get; set; }

        bool IInfiniteScrollLoader.CanLoadMore => OnCanLoadMore?.Invoke() ?? true;

        // One load at a time: a call during a load gets the running one.
        public Task LoadMoreAsync()
        {
            if (_loading == null || _loading.IsCompleted) _loading = Load();
            return _loading;
        }

        async Task Load()
        {
            var items = OnLoadMore == null ? null : await OnLoadMore();
            if (items != null)
                foreach (var item in items) Add(item);
        }
    }

    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        protected override void OnAttachedTo(ListView list)
        {
            base.OnAttachedTo(list);
            list.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView list)
        {
            list.ItemAppearing -= OnItemAppearing;
            base.OnDetachingFrom(list);
        }

        async void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (((ListView)sender).ItemsSource is IInfiniteScrollLoader loader && loader is IList items
                && items.Count > 0 && Equals(items[items.Count - 1], e.Item) && loader.CanLoadMore)
                await loader.LoadMoreAsync();
        }
    }
}
