// Stand-in for Microsoft.Maui.Controls' bindable objects, views and commands: plain objects that keep their values and
// raise PropertyChanged; nothing is laid out or rendered.
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui
{
    public interface IApplication;

    public interface IElementHandler
    {
        void DisconnectHandler();
    }

    public readonly struct SizeRequest(Size request);
}

namespace Microsoft.Maui.Controls
{
    public sealed class BindableProperty
    {
        public string PropertyName { get; }
        public object? DefaultValue { get; }

        BindableProperty(string propertyName, object? defaultValue) => (PropertyName, DefaultValue) = (propertyName, defaultValue);

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object? defaultValue = null) =>
            new(propertyName, defaultValue ?? (returnType.IsValueType ? Activator.CreateInstance(returnType) : null));
    }

    public class BindableObject : INotifyPropertyChanged
    {
        readonly Dictionary<BindableProperty, object?> _values = [];

        public event PropertyChangedEventHandler? PropertyChanged;

        public object? BindingContext
        {
            get;
            set { field = value; OnPropertyChanged(); }
        }

        public object? GetValue(BindableProperty property) =>
            _values.TryGetValue(property, out var value) ? value : property.DefaultValue;

        public void SetValue(BindableProperty property, object? value)
        {
            if (Equals(GetValue(property), value)) return;
            _values[property] = value;
            OnPropertyChanged(property.PropertyName);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public class Element : BindableObject
    {
        public IElementHandler? Handler { get; set; }

        /// <summary>The XAML loader's part: the class's .xaml must be among its assembly's resources and well-formed.</summary>
        protected void InitializeComponent() => global::Maui.Stub.XamlResources.Load(GetType());
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);

        /// <summary>
        /// Nothing is laid out here, so Width keeps -1 unless a caller sets WidthProperty, whereas
        /// MAUI sets it when the view is arranged.
        /// </summary>
        public double Width => (double)GetValue(WidthProperty)!;
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty)!; set => SetValue(HeightRequestProperty, value); }

        /// <summary>
        /// This does nothing here, whereas in MAUI it invalidates the element's measure so that
        /// layout runs again.
        /// </summary>
        public void InvalidateMeasure() { }
        /// <summary>
        /// This always gives a zero size in this stub, whereas MAUI measures the element against
        /// the constraints.
        /// </summary>
        protected virtual SizeRequest OnMeasure(double widthConstraint, double heightConstraint) => new(Size.Zero);
        protected virtual void OnSizeAllocated(double width, double height) { }
    }

    public readonly record struct LayoutOptions(int Alignment)
    {
        public static readonly LayoutOptions Center = new(1);
    }

    public enum FontAttributes { Bold = 1 }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View));
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View));

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty)!; set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty)!; set => SetValue(VerticalOptionsProperty, value); }
    }

    public class ContentView : View;

    public class VerticalStackLayout : View
    {
        public double Spacing { get; set; }
        public IList<View> Children { get; } = new List<View>();
    }

    public class Label : View
    {
        /// <summary>
        /// These are plain properties here, so setting them raises no PropertyChanged, unlike MAUI,
        /// where they are bindable properties.
        /// </summary>
        public string? Text { get; set; }
        public double FontSize { get; set; }
        public Color? TextColor { get; set; }
        public FontAttributes FontAttributes { get; set; }
    }

    public class Editor : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Editor));
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Editor), 14d);

        public string? Text { get => (string?)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty)!; set => SetValue(FontSizeProperty, value); }
    }

    /// <summary>
    /// This carries no Value here, unlike MAUI's, which reports the new checked state.
    /// </summary>
    public class CheckedChangedEventArgs : EventArgs;

    public class CheckBox : View
    {
        public event EventHandler<CheckedChangedEventArgs>? CheckedChanged;

        public bool IsChecked
        {
            get;
            set
            {
                if (field == value) return;
                field = value;
                CheckedChanged?.Invoke(this, new CheckedChangedEventArgs());
            }
        }
    }

    public class WebView : View
    {
        public string? Source { get; set; }
    }

    public abstract class Behavior<T> : BindableObject where T : BindableObject
    {
        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    public interface IValueConverter
    {
        object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture);
        object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture);
    }

    public class Command : ICommand
    {
        readonly Action<object?> _execute;
        readonly Func<object?, bool>? _canExecute;

        public Command(Action execute) : this(_ => execute()) { }
        public Command(Action execute, Func<bool> canExecute) : this(_ => execute(), _ => canExecute()) { }
        private protected Command(Action<object?> execute, Func<object?, bool>? canExecute = null) => (_execute, _canExecute) = (execute, canExecute);

        public event EventHandler? CanExecuteChanged;
        public bool CanExecute(object? parameter) => _canExecute?.Invoke(parameter) ?? true;
        public void Execute(object? parameter) => _execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The parameter is cast directly, so one of another type throws, whereas MAUI's
    /// Command&lt;T&gt; ignores it and reports that it cannot execute.
    /// </summary>
    public sealed class Command<T>(Action<T> execute) : Command(parameter => execute((T)parameter!));
}
