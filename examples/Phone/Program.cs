// The phone's part for the LordaVel app, and no more: it starts the app (MauiProgram.CreateMauiApp), opens its window
// and first page, then reads lines to act on the page shown, and prints that page, its view model's state and whatever
// the phone would show or ask (PhoneHost). `--log` also prints the app's log.
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;
using LordaVel;
using Maui.Stub;
using Microsoft.Maui.Controls;

if (args.Contains("--log")) Trace.Listeners.Add(new ConsoleTraceListener());

var questions = new Queue<(PhoneRequest Request, TaskCompletionSource<string?> Answer)>();
PhoneHost.Handler = request =>
{
    Console.WriteLine($"\n[phone: {request.Kind}] {request.Title} {request.Message} {string.Join(" | ", request.Buttons)}".TrimEnd());
    if (request.Kind is "toast" or "notification") return Task.FromResult<string?>(null);
    var answer = new TaskCompletionSource<string?>(TaskCreationOptions.RunContinuationsAsynchronously);
    lock (questions) questions.Enqueue((request, answer));
    Console.WriteLine("  (answer <button>, or answer alone to cancel)");
    return answer.Task;
};

Console.WriteLine($"LordaVel on the stand-in phone; server {Config.CurrentBaseUrl}, ANDROID_ID {PhoneHost.AndroidId}");
Console.WriteLine("Commands: show | set <Property> <value> | run <Command> [parameter] | answer [button] | back | tab Home|Profile | quit");
Console.WriteLine("A property, command or parameter may be a path on the view model, e.g. run HomeTiles[0].Command, run SelectedItemCommand Collection[1], set Contacts[0].IsSelected true");
PhoneHost.Start(MauiProgram.CreateMauiApp());
await Show();

while (Console.ReadLine() is { } line)
{
    var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length == 0) continue;
    var vm = PhoneHost.VisiblePage?.BindingContext;
    try
    {
        switch (parts[0])
        {
            case "quit": return;
            case "show": break;
            case "answer":
                (PhoneRequest, TaskCompletionSource<string?>) question;
                lock (questions)
                    if (!questions.TryDequeue(out question)) { Console.WriteLine("Nothing is asked."); continue; }
                question.Item2.SetResult(parts.Length > 1 ? line.Trim()[7..].Trim() : null);
                break;
            case "tab" when parts.Length == 2:
                await Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(() => Shell.Current!.GoToAsync("//" + parts[1]));
                break;
            case "back":
                var navigation = Application.Current!.Windows[0].Page!.Navigation;
                if (navigation.ModalStack.Count > 0) await navigation.PopModalAsync(false);
                else await navigation.PopAsync(false);
                break;
            case "set" when parts.Length == 3 && vm is not null:
                var dot = parts[1].LastIndexOf('.');
                var target = dot < 0 ? vm : Resolve(vm, parts[1][..dot]) ?? throw new ArgumentException($"No {parts[1][..dot]}");
                var property = target.GetType().GetProperty(parts[1][(dot + 1)..]) ?? throw new ArgumentException($"No property {parts[1]}");
                property.SetValue(target, Convert(parts[2], property.PropertyType));
                break;
            case "run" when parts.Length >= 2 && vm is not null:
                var command = Resolve(vm, parts[1]) as ICommand ?? throw new ArgumentException($"{parts[1]} is not a command");
                var parameter = parts.Length < 3 ? null : Resolve(vm, parts[2]) ?? parts[2];
                if (command.GetType() is { IsGenericType: true } type && parameter is string text)
                    parameter = Convert(text, type.GetGenericArguments()[0]);
                if (!command.CanExecute(parameter)) Console.WriteLine("The command cannot run now.");
                else command.Execute(parameter);
                break;
            default:
                Console.WriteLine("Commands: show | set <Property> <value> | run <Command> [parameter] | answer [button] | back | tab Home|Profile | quit");
                continue;
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine($"Error: {ex.Message}");
    }
    await Show();
}

// Waits until the page shown has settled (its view model has stopped loading), then prints it.
static async Task Show()
{
    for (var i = 0; i < 100; i++)
    {
        await Task.Delay(i < 3 ? 300 : 100);
        if (PhoneHost.VisiblePage?.BindingContext is not { } busy || !(Get(busy, "IsLoading") is true || Get(busy, "IsRefreshing") is true)) break;
    }
    var page = PhoneHost.VisiblePage;
    Console.WriteLine($"\n== {page?.GetType().Name} {page?.Title}");
    if (page?.BindingContext is not { } vm) return;
    var commands = new List<string>();
    foreach (var property in vm.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
    {
        var value = Get(vm, property.Name);
        if (value is ICommand) commands.Add(property.Name);
        else if (value is IEnumerable items and not string)
        {
            var list = items.Cast<object?>().ToList();
            Console.WriteLine($"  {property.Name} ({list.Count})");
            for (var i = 0; i < list.Count; i++) Console.WriteLine($"    [{i}] {Describe(list[i])}");
        }
        else Console.WriteLine($"  {property.Name} = {Text(value)}");
    }
    Console.WriteLine($"  commands: {string.Join(", ", commands)}");
}

static object? Get(object target, string name)
{
    try { return target.GetType().GetProperty(name)?.GetValue(target); }
    catch (Exception ex) { return $"<{ex.GetBaseException().Message}>"; }
}

static string Describe(object? item) => item is null or string || item.GetType().IsPrimitive
    ? Text(item)
    : string.Join(", ", item.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.PropertyType != typeof(ICommand))
        .Select(p => $"{p.Name}={Text(Get(item, p.Name))}"));

static string Text(object? value) => value switch
{
    null => "null",
    Microsoft.Maui.Graphics.Color color => color.ToArgbHex(),
    _ => value.ToString() ?? ""
};

// A path on the view model: Name, Name[index], Name.Name ...; null when it names nothing.
static object? Resolve(object root, string path)
{
    object? current = root;
    foreach (var segment in path.Split('.'))
    {
        var name = segment.Split('[')[0];
        current = current?.GetType().GetProperty(name)?.GetValue(current);
        if (current is null) return null;
        if (segment.Contains('[') && int.TryParse(segment.Split('[', ']')[1], out var index))
            current = (current as IEnumerable)?.Cast<object?>().ElementAtOrDefault(index);
    }
    return current;
}

static object? Convert(string text, Type type)
{
    if (text == "null") return null;
    var target = Nullable.GetUnderlyingType(type) ?? type;
    return target == typeof(string) ? text : TypeDescriptor.GetConverter(target).ConvertFromInvariantString(text);
}
