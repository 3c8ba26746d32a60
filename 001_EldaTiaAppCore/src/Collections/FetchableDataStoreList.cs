/*
 * Pages BaseModel items from an IDataStore resolved through the MvvmCross IoC container into the
 * Items list, driven by three string-parameter commands; a non-null parameter scopes each query to
 * that parent ID. Fetch appends the next page, using the loaded count as skip. Refresh clears the
 * list and reloads it from the start. Count stores the total that HaveManyItems and
 * RemainingVisibileItemsCount compare with, so it should run before either is read.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EldaTia.App.Core.Interfaces;
using EldaTia.App.Core.Models;
using MvvmCross;
using MvvmCross.Commands;

namespace EldaTia.App.Core.Collections
{
    public class FetchableDataStoreList<T> : IFetchableList<T> where T : BaseModel
    {
        private IDataStore<T> dataStore = null;

        public FetchableDataStoreList(int fetchRowNumbers = 10)
        {
            dataStore = Mvx.IoCProvider.Resolve<IDataStore<T>>();

            if (dataStore == null) { throw new ArgumentNullException("datastore"); }

            // MvxCommand takes a synchronous action, so Execute returns as soon as the data store
            // call first yields, and callers cannot await completion.
            FetchItemsCommand = new MvxCommand<string>(async (parentID) => await ExecuteFetchItems(parentID));
            CountItemsCommand = new MvxCommand<string>(async (parentID) => await ExecuteCountItems(parentID));
            RefreshItemsCommand = new MvxCommand<string>(async (parentID) => await ExecuteRefreshItems(parentID));

            FetchLoadableItemsCount = fetchRowNumbers;
        }

        private async Task ExecuteCountItems(string parentID)
        {
            if (parentID != null)
            {
                MaxLoadableItemsCount = await this.dataStore.Count(parentID);
            }
            else
            {
                MaxLoadableItemsCount = await this.dataStore.Count();
            }
        }

        public List<T> Items { get; } = new List<T>();

        public bool HaveManyItems
        {
            get
            {
                // With a total of 25, 10 loaded items give true and 25 give false; before any
                // count runs the total is 0, so the result is false.
                var have = MaxLoadableItemsCount > 0 && Items.Count != MaxLoadableItemsCount;
                return have;
            }
        }


        private async Task ExecuteFetchItems(string parentID)
        {

            if (parentID != null)
            {
                // Skip equals the loaded count: with 10 items and a page size of 10, this appends
                // rows 11 to 20.
                Items.AddRange(await this.dataStore.GetItemsAsyncFromReferenceID(parentID, FetchLoadableItemsCount, VisibleItemsCount));
            }
            else
            {
                Items.AddRange(await this.dataStore.GetItemsAsync(FetchLoadableItemsCount, VisibleItemsCount));
            }
        }

        private async Task ExecuteRefreshItems(string parentID)
        {
            var skipRows = 0;
            // This is read before Clear so the reload keeps as many rows as were loaded, e.g. 30;
            // an empty list loads one page instead.
            var fetchRows = VisibleItemsCount > 0 ? VisibleItemsCount : FetchLoadableItemsCount;
            Items.Clear();

            if (parentID != null)
            {
                Items.AddRange(await this.dataStore.GetItemsAsyncFromReferenceID(parentID, fetchRows, skipRows));
            }
            else
            {
                Items.AddRange(await this.dataStore.GetItemsAsync(fetchRows, skipRows));
            }
        }

        public MvxCommand<string> CountItemsCommand { get; }
        public MvxCommand<string> FetchItemsCommand { get; }
        public MvxCommand<string> RefreshItemsCommand { get; }


        public int FetchLoadableItemsCount { get; private set; } = 0;
        public int MaxLoadableItemsCount { get; private set; } = 0;
        public int VisibleItemsCount { get => GetVisibleItemsCount(); }
        protected virtual int GetVisibleItemsCount()
        {
            return this.Items.Count;
        }
        /// <summary>
        /// This goes negative before counting, e.g. 0 total minus 10 loaded gives -10.
        /// </summary>
        public int RemainingVisibileItemsCount => MaxLoadableItemsCount - VisibleItemsCount;

    }
}
