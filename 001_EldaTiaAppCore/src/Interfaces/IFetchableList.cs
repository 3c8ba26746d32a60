/*
 * Read side of a paged list: loaded items, fetch and count commands taking a string, page size,
 * total, visible and remaining counts, and a more-items flag.
 */
using EldaTia.App.Core.Models;
using MvvmCross.Commands;
using System.Collections.Generic;

namespace EldaTia.App.Core.Interfaces
{
    public interface IFetchableList<T>
    {
        List<T> Items { get; }

        MvxCommand<string> FetchItemsCommand { get; }
        MvxCommand<string> CountItemsCommand { get; }

        int FetchLoadableItemsCount { get; }
        int MaxLoadableItemsCount { get; }
        int VisibleItemsCount { get; }

        int RemainingVisibileItemsCount { get; }

        bool HaveManyItems { get; }
    }
}
