// Stand-in for Microsoft.Maui.Controls' application, window, pages and navigation: Application.Current with its windows,
// INavigation as a real stack (push, pop, modal, remove), Shell going to the routes of its ShellContent items.
// Pages get Appearing/Disappearing when they become or stop being the page shown; alerts go to PhoneHost.
using Maui.Stub;

namespace Microsoft.Maui
{
    public interface IActivationState;
}

namespace Microsoft.Maui.Controls
{
    /// <summary>
    /// This is a plain string-keyed dictionary, with no merged dictionaries and no lookup through
    /// parent elements as MAUI's ResourceDictionary has.
    /// </summary>
    public class ResourceDictionary : Dictionary<string, object>;

    public class Application : Element, IApplication
    {
        readonly List<Window> _windows = [];

        public Application() => Current = this;

        public static Application? Current { get; set; }
        public ResourceDictionary Resources { get; set; } = [];
        public IReadOnlyList<Window> Windows => _windows;

        protected internal virtual Window CreateWindow(IActivationState? activationState) =>
            throw new NotImplementedException("The application creates no window");

        internal void OpenWindow(Window window) => _windows.Add(window);
    }

    public class Window
    {
        public Window(Page page) => Page = page;

        public Page? Page
        {
            get;
            set { var page = value; PhoneHost.Transition(() => field = page); }
        }
    }

    public interface IQueryAttributable
    {
        void ApplyQueryAttributes(IDictionary<string, object> query);
    }

    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page, bool animated);
        Task<Page?> PopAsync(bool animated);
        Task<Page?> PopModalAsync(bool animated);
        void RemovePage(Page page);
    }

    /// <summary>One navigation stack (its first page is the root) with its modal stack.</summary>
    sealed class PageStack(Func<Page?> root) : INavigation
    {
        readonly List<Page> _stack = [];
        readonly List<Page> _modal = [];

        public IReadOnlyList<Page> NavigationStack { get { EnsureRoot(); return _stack; } }
        public IReadOnlyList<Page> ModalStack => _modal;

        void EnsureRoot()
        {
            if (_stack.Count == 0 && root() is { } page) Adopt(page, _stack);
        }

        void Adopt(Page page, List<Page> list)
        {
            if (list == _stack) page.Navigation = this;
            list.Add(page);
        }

        /// <summary>
        /// The animated flag is ignored and the returned task is already complete, whereas MAUI can
        /// animate the push before its task finishes.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            EnsureRoot();
            PhoneHost.Transition(() => Adopt(page, _stack));
            return Task.CompletedTask;
        }

        public Task PushModalAsync(Page page, bool animated)
        {
            PhoneHost.Transition(() => Adopt(page, _modal));
            return Task.CompletedTask;
        }

        public Task<Page?> PopAsync(bool animated)
        {
            EnsureRoot();
            if (_stack.Count < 2) return Task.FromResult<Page?>(null);
            var page = _stack[^1];
            PhoneHost.Transition(() => _stack.RemoveAt(_stack.Count - 1));
            return Task.FromResult<Page?>(page);
        }

        public Task<Page?> PopModalAsync(bool animated)
        {
            if (_modal.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
            var page = _modal[^1];
            PhoneHost.Transition(() => _modal.RemoveAt(_modal.Count - 1));
            return Task.FromResult<Page?>(page);
        }

        public void RemovePage(Page page)
        {
            ArgumentNullException.ThrowIfNull(page);
            if (_stack.Count > 0 && _stack[^1] == page) throw new InvalidOperationException("Cannot remove the page that is shown.");
            if (!_stack.Remove(page)) throw new ArgumentException("Page to remove must be contained on this Navigation Page");
        }

        /// <summary>Shell's absolute navigation: the stack becomes this one root page.</summary>
        internal void Reset(Page page)
        {
            _stack.Clear();
            Adopt(page, _stack);
        }
    }

    public class Page : VisualElement
    {
        INavigation? _navigation;

        public string? Title { get; set; }

        public INavigation Navigation
        {
            get => _navigation ??= new PageStack(() => this);
            internal set => _navigation = value;
        }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        internal void SendAppearing() => OnAppearing();
        internal void SendDisappearing() => OnDisappearing();

        public Task DisplayAlertAsync(string? title, string? message, string cancel) =>
            PhoneHost.Ask("alert", title, message, cancel);

        public async Task<bool> DisplayAlertAsync(string? title, string? message, string accept, string cancel) =>
            await PhoneHost.Ask("alert", title, message, accept, cancel) == accept;

        public async Task<string?> DisplayActionSheetAsync(string? title, string? cancel, string? destruction, params string[] buttons) =>
            await PhoneHost.Ask("actionsheet", title, null, [.. buttons, destruction, cancel]) ?? cancel;
    }

    public class ContentPage : Page;

    public class NavigationPage : Page
    {
        public NavigationPage(Page root) => Navigation = new PageStack(() => root);

        public Page CurrentPage => Navigation.NavigationStack[^1];
    }

    public class DataTemplate(Type type)
    {
        public object CreateContent() => Activator.CreateInstance(type)!;
    }

    public class ShellContent
    {
        Page? _page;

        public string? Title { get; set; }
        public string? Route { get; set; }
        public DataTemplate? ContentTemplate { get; set; }

        internal Page Page => _page ??= (Page)ContentTemplate!.CreateContent();
    }

    public class Shell : Page
    {
        readonly PageStack _navigation;

        public Shell()
        {
            _navigation = new PageStack(() => Items.FirstOrDefault()?.Page);
            Navigation = _navigation;
        }

        public static Shell? Current => Application.Current?.Windows.FirstOrDefault()?.Page as Shell;

        public IList<ShellContent> Items { get; } = new List<ShellContent>();

        public Page? CurrentPage => Navigation.NavigationStack.LastOrDefault();

        /// <summary>Goes to "//Route" of one of its items, handing the page the parameters; throws for an unknown route.</summary>
        public Task GoToAsync(string state, IDictionary<string, object>? parameters = null)
        {
            // Only absolute "//Route" paths to the shell's own Items are understood; relative or
            // registered routes, "..", and query strings in the route, which MAUI's Shell handles,
            // throw here.
            var content = state.StartsWith("//") ? Items.FirstOrDefault(i => i.Route == state[2..]) : null;
            if (content is null) throw new ArgumentException($"unable to figure out route for: {state}", nameof(state));
            var page = content.Page;
            var query = parameters ?? new Dictionary<string, object>();
            (page as IQueryAttributable)?.ApplyQueryAttributes(query);
            (page.BindingContext as IQueryAttributable)?.ApplyQueryAttributes(query);
            PhoneHost.Transition(() => _navigation.Reset(page));
            return Task.CompletedTask;
        }
    }
}
