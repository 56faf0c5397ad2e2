/*
 * Lets a CheckBox run a bound ICommand whenever its checked state changes. Attaching subscribes to
 * CheckedChanged and detaching unsubscribes, so the handler is live only while the behavior is
 * attached. Command is typed as object and only acts when it holds an ICommand, and Execute runs
 * only after CanExecute approves the same parameter.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Behaviors;

/// <summary>
/// Simple behavior for CheckBox to execute command when checked state changes
/// </summary>
public class CheckBoxCommandBehavior : Behavior<CheckBox>
{
    public static readonly BindableProperty CommandProperty = BindableProperty.Create(
        nameof(Command), 
        typeof(object), 
        typeof(CheckBoxCommandBehavior));

    public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
        nameof(CommandParameter), 
        typeof(object), 
        typeof(CheckBoxCommandBehavior));

    public object? Command
    {
        get => GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    protected override void OnAttachedTo(CheckBox checkBox)
    {
        checkBox.CheckedChanged += OnCheckedChanged;
        base.OnAttachedTo(checkBox);
    }

    protected override void OnDetachingFrom(CheckBox checkBox)
    {
        checkBox.CheckedChanged -= OnCheckedChanged;
        base.OnDetachingFrom(checkBox);
    }

    private void OnCheckedChanged(object? sender, CheckedChangedEventArgs e)
    {
        if (sender is CheckBox checkBox && Command is ICommand command)
        {
            // A non-null CommandParameter wins and does not reflect the new state; with none
            // bound, the command receives the box's new IsChecked value as a boxed bool.
            var parameter = CommandParameter ?? checkBox.IsChecked;
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
