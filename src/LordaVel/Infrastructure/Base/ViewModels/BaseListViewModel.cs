/*
 * Base for list screens: it holds the items, a total count, the search text and a selection that
 * lasts only for the pick. A trailing newline in the search text commits it: the text is trimmed
 * and LoadData, which subclasses override, is called. Picking an item hands it to OnSelectItem and
 * then clears the selection.
 */
using System.Text.RegularExpressions;
using System.Windows.Input;
using Zenvevel.Extensions;
using Microsoft.Extensions.DependencyInjection;
namespace LordaVel.Infrastructure.Base.ViewModels;

public class BaseListViewModel<TItem> : BaseViewModel where TItem : class
{
    private IEnumerable<TItem> _listItems;
    private long _total;
    private string _searchText;
    private TItem _selectItem;

    public BaseListViewModel()
    {
    }

    public IEnumerable<TItem> ListItems
    {
        // Never returns null, so callers see an empty sequence before any data is set.
        get => _listItems ?? Enumerable.Empty<TItem>();
        set => SetProperty(ref _listItems, value);
    }

    public long Total
    {
        get => _total;
        set => SetProperty(ref _total, value);
    }

    public string SearchText
    {
        get => _searchText;
        set
        {
            if (SetProperty(ref _searchText, value))
            {
                if (value?.EndsWith("\n") ?? false)
                {
                    // Re-enters this setter with the trimmed text, which no longer ends in a
                    // newline, so the recursion stops there.
                    SearchText = value.TrimEnd();

                    LoadData();
                }
            }
        }
    }

    public virtual TItem SelectItem
    {
        get => _selectItem;
        set
        {
            if (SetProperty(ref _selectItem, value))
            {
                if (value != null)
                {
                    OnSelectItem(value);
                }

                // The reset re-enters the setter with null, which skips OnSelectItem, so the same
                // item can be picked again.
                SelectItem = null;
            }
        }
    }

    /// <summary>
    /// Lowercases the text, drops everything except a-z, а-я, digits and spaces, then wraps the
    /// words in %; "Hello, World" gives "%hello%world%".
    /// </summary>
    public string Search => _searchText == null
                                ? null
                                : Regex.Replace(_searchText.ToLower(), "[^a-zа-я0-9 ]", "")
                                          .Split(' ')
                                          .Aggregate("%", (current, word) => current + word + "%");

    public ICommand ClearSearch
    {
        get => new Command(async () =>
                {
                    SearchText = null;
                    StartLoadData();
                });
    }

    protected virtual async Task OnSelectItem(TItem item)
    {
    }

    protected override async Task LoadData()
    {
        await Task.Delay(1000);
    }
}
