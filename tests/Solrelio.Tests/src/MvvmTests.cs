/*
 * Exercises the shared ViewModelMessageBus and MvvmHistoryAwareViewRegion using minimal view
 * models. PageViewModel exposes IsActive, so a test can see which model the region has activated.
 * SelfLocator returns each view model as its own view, which lets a region's Content be compared
 * with its ViewModel. CreateRegion assigns each page to the region in order, building a history in
 * which the last page is current and the earlier ones lie behind it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Messages;
using Xunit;

namespace Solrelio.Tests
{
    public class MvvmTests
    {
        private class PageViewModel : IMvvmViewModel, IActiveAware
        {
            public string Name { get; }
            public object View { get; set; }
            public Dispatcher ViewDispatcher => null;
            public bool IsActive { get; set; }
            public event EventHandler IsActiveChanged;

            public PageViewModel(string name)
            {
                Name = name;
            }
        }

        private class SelfLocator : IMvvmViewLocator
        {
            /// <summary>
            /// The view model is its own view, so Content equals ViewModel after each navigation.
            /// </summary>
            public object Locate(IMvvmViewModel viewModel) => viewModel;
            public T Locate<T>(IMvvmViewModel viewModel) where T : class => viewModel as T;
        }

        private static MvvmHistoryAwareViewRegion CreateRegion(int capacity, params PageViewModel[] pages)
        {
            // The capacity bounds how many pages the history keeps, as
            // HistoryIsCappedAtItsMaximumCapacity checks.
            var region = new MvvmHistoryAwareViewRegion(new PageViewModel("owner"), new SelfLocator(), capacity);
            foreach (var page in pages)
            {
                region.ViewModel = page;
            }
            return region;
        }

        [Fact]
        public void MessageBusDeliversToRegisteredHandlersOnly()
        {
            var received = new List<string>();
            var delivered = new ManualResetEventSlim();
            // A handler may run on another thread, so the list is locked and the event signals
            // when delivery has happened.
            EventHandler<ReceiveMessageEventArgs> registered = (s, e) =>
            {
                lock (received) received.Add("registered:" + ((NamedViewModelMessage)e.Message).Name);
                delivered.Set();
            };
            EventHandler<ReceiveMessageEventArgs> unregistered = (s, e) =>
            {
                lock (received) received.Add("unregistered");
            };

            // The bus is shared across the process, so the handler is removed in finally to keep
            // it from receiving other tests' messages.
            var bus = ViewModelMessageBus.SharedMessageBus;
            bus.RegisterEventHandler(registered);
            bus.RegisterEventHandler(unregistered);
            bus.UnregisterEventHandler(unregistered);
            try
            {
                bus.PostViewModelMessage(new NamedViewModelMessage("login"));
                // The list is read only after the registered handler has run, or after five
                // seconds have passed without it.
                Assert.True(delivered.Wait(TimeSpan.FromSeconds(5)));
            }
            finally
            {
                bus.UnregisterEventHandler(registered);
            }

            lock (received) Assert.Equal(new[] { "registered:login" }, received);
        }

        [Fact]
        public void HistoryRegionGoesBackAndForward()
        {
            PageViewModel a = new PageViewModel("a"), b = new PageViewModel("b"), c = new PageViewModel("c");
            var region = CreateRegion(10, a, b, c);

            // From c, two steps back reach a, the first page: back is then unavailable and forward
            // available.
            region.HistoryBack();
            region.HistoryBack();
            Assert.Same(a, region.ViewModel);
            Assert.Same(a, region.Content);
            Assert.True(a.IsActive);
            Assert.False(c.IsActive);
            Assert.False(region.IsBackAvailable);
            Assert.True(region.IsForwardAvailable);

            region.HistoryForward();
            Assert.Same(b, region.ViewModel);
            Assert.True(region.IsBackAvailable);
        }

        [Fact]
        public void NavigatingAfterGoingBackDropsTheForwardHistory()
        {
            PageViewModel a = new PageViewModel("a"), d = new PageViewModel("d");
            var region = CreateRegion(10, a, new PageViewModel("b"), new PageViewModel("c"));
            region.HistoryBack();
            region.HistoryBack();

            // Setting a new view model while b and c lie ahead discards them, so forward stays on
            // d and back leads straight to a.
            region.ViewModel = d;
            Assert.False(region.IsForwardAvailable);
            region.HistoryForward();
            Assert.Same(d, region.ViewModel);
            region.HistoryBack();
            Assert.Same(a, region.ViewModel);
            Assert.False(region.IsBackAvailable);
        }

        [Fact]
        public void HistoryIsCappedAtItsMaximumCapacity()
        {
            var b = new PageViewModel("b");
            // With capacity 2 and three pages, only b and c are kept, so the second back step has
            // nowhere to go and b stays current.
            var region = CreateRegion(2, new PageViewModel("a"), b, new PageViewModel("c"));

            region.HistoryBack();
            region.HistoryBack();
            Assert.Same(b, region.ViewModel);
        }

        [Fact]
        public void HistoryRegionTakesNullWithOrWithoutHistory()
        {
            var a = new PageViewModel("a");
            var region = CreateRegion(10);

            // On an empty region, null is taken without error and simply stays null.
            region.ViewModel = null;
            Assert.Null(region.ViewModel);

            region.ViewModel = a;
            region.ViewModel = null;
            Assert.Null(region.ViewModel);
            // Moving from a to null deactivates a, and a is still reachable with one step back.
            Assert.False(a.IsActive);
            region.HistoryBack();
            Assert.Same(a, region.ViewModel);
        }
    }
}
