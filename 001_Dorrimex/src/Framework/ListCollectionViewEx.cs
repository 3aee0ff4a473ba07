/*
 * Extends WPF's ListCollectionView so that, once BeforeRefreshAction is set, each refresh first
 * runs that action on a thread-pool thread with a cancellation token and the FilterIndex set, then
 * applies the base refresh. A newer refresh cancels one that is still running. A semaphore keeps
 * the actions from overlapping, and a manual-reset event lets WaitForRefreshAsync callers wait
 * until the latest refresh has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using Concurrency = System.Collections.Concurrent;

#pragma warning disable VSTHRD100 // Avoid `async void` methods

namespace Dorrimex.Framework
{
    internal class ListCollectionViewEx : ListCollectionView
    {
        private bool _isRefreshing;
        /// <summary>
        /// Starts signalled, so waiting before any refresh returns at once. It is reset at the
        /// start of each refresh and set at the end.
        /// </summary>
        private readonly ManualResetEventSlim _mre = new ManualResetEventSlim(true);
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        private CancellationTokenSource _cts = new CancellationTokenSource();

        public Action<CancellationToken, HashSet<string>> BeforeRefreshAction;

        public ListCollectionViewEx(IList list)
            : base(list)
        {
            FilterIndex = new HashSet<string>();
        }

        public HashSet<string> FilterIndex { get; }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            private set
                {
                    if (value == _isRefreshing)
                    {
                        return;
                    }
    
                    _isRefreshing = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsRefreshing)));
                }
        }

        public Task WaitForRefreshAsync()
        {
            // Without a BeforeRefreshAction the refresh is synchronous, so there is nothing to
            // wait for.
            return BeforeRefreshAction != null ? Task.Run(() => { _mre.Wait(); }) : Task.CompletedTask;
        }

        protected override async void RefreshOverride()
        {
            if (BeforeRefreshAction == null)
            {
                base.RefreshOverride();
                return;
            }

            // Cancelling takes effect only if the running action watches its token. The superseded
            // refresh then returns early and leaves IsRefreshing and the event to the newer
            // refresh.
            if (IsRefreshing)
            {
                _cts.Cancel();
            }

            IsRefreshing = true;
            _mre.Reset();
            _cts = new CancellationTokenSource();
            var token = _cts.Token;

            // The new action starts only after the previous one has released the semaphore, so two
            // actions never work on FilterIndex at the same time.
            await _semaphore.WaitAsync();

            try
            {
                await Task.Run(() =>
                {
                    BeforeRefreshAction?.Invoke(token, FilterIndex);
                });
            }
            catch (OperationCanceledException)
            {
                // A cancelled action skips the base refresh, so the view is rebuilt only from the
                // newest FilterIndex.
                return;
            }
            finally
            {
                _semaphore.Release();
            }

            base.RefreshOverride();

            IsRefreshing = false;
            _mre.Set();
        }
    }
}
