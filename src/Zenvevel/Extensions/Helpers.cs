using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq.Expressions;
using System.Numerics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Zenvevel.Extensions
{
    public static class Helpers
    {
        //--------
        public static T[] InArray<T>(this T @this) => new[] { @this };
        /// <summary>
        /// Returns the first manifest resource whose name satisfies the predicate. ThrowIfNull
        /// throws when no name matches, so a null name never reaches GetManifestResourceStream.
        /// </summary>
        public static Stream GetResource(this Assembly @this, Func<string, bool> @where)
        {
            var name = @this.GetManifestResourceNames().Where(@where).FirstOrDefault().ThrowIfNull();
            return @this.GetManifestResourceStream(name!);
        }
        /// <summary>
        /// Goes through ThrowWhere and Throw: a string among params becomes the exception message,
        /// and an Exception among params is thrown as it is.
        /// </summary>
        public static bool ThrowIfTrue(this bool @this, params object[] @params) =>
            @this.ThrowWhere(v => v, @params);
        public static async Task<bool> ThrowIfTrue(this Task<bool> @this, params object[] @params) =>
            (await @this).ThrowIfTrue(@params);
        public static bool ThrowIfFalse(this bool @this, params object[] @params) =>
            @this.ThrowWhere(v => !v, @params);
        public static async Task<bool> ThrowIfFalse(this Task<bool> @this, params object[] @params) =>
        (await @this).ThrowIfFalse(@params);
        /// <summary>
        /// A count of 0 means "to the end": RetIf0 substitutes Length - index. For example, 10
        /// bytes with index 4 and count 0 decodes 6 bytes. A zero-length decode therefore cannot be
        /// requested.
        /// </summary>
        public static string? AsString(this byte[]? @this, Encoding? encoding = null, int index = 0, int count = 0) =>
            @this == null ? null :
            (encoding ?? Encoding.UTF8).GetString(@this, index, count.RetIf0(@this.Length - index));
        //-----------
        public static T ConsoleWrite<T>(this T @this)
        {
            Console.Write(@this);
            return @this;
        }
        public static async Task<T> ConsoleWrite<T>(this Task<T> @this) =>
            (await @this).ConsoleWrite();
        //-----------
        public static T ConsoleWriteLine<T>(this T @this)
        {
            Console.WriteLine(@this);
            return @this;
        }
        public static async Task<T> ConsoleWriteLine<T>(this Task<T> @this) =>
            (await @this).ConsoleWriteLine();
        //------------
        public static T ConsoleWrite<T>(this T @this, string markup)
        {
            // The value text is escaped, so brackets in it print literally instead of being parsed
            // as Spectre markup. The markup argument is the style inside the opening tag, for
            // example "red" gives "[red]...[/]".
            Spectre.Console.AnsiConsole.Markup($"[{markup.Trim()}]{$"{@this}".EscapeMarkup()}[/]");
            return @this;
        }
        public static async Task<T> ConsoleWrite<T>(this Task<T> @this, string markup) =>
        (await @this).ConsoleWrite(markup);

        public static T ConsoleWriteLine<T>(this T @this, string markup)
        {
            Spectre.Console.AnsiConsole.MarkupLine($"[{markup.Trim()}]{$"{@this}".EscapeMarkup()}[/]");
            return @this;
        }
        public static async Task<T> ConsoleWriteLine<T>(this Task<T> @this, string markup) =>
            (await @this).ConsoleWriteLine(markup);
        public static Exception ConsoleWriteLine(this Exception err)
        {
            // Exception output shortens paths, types and methods, and renders links.
            Spectre.Console.AnsiConsole.WriteException(err,
                Spectre.Console.ExceptionFormats.ShortenEverything | Spectre.Console.ExceptionFormats.ShowLinks);
            return err;
        }
        //----------------
        public static string ConsoleStatus(this string @this, Action<Spectre.Console.StatusContext> action)
        {
            // Shows a status spinner with this text while the action runs. The text is returned so
            // calls can be chained.
            Spectre.Console.AnsiConsole.Status().Start(@this, action);
            return @this;
        }
        public static async Task<string> ConsoleStatus(this string @this, Func<Spectre.Console.StatusContext, Task> action)
        {
            await Spectre.Console.AnsiConsole.Status().StartAsync(@this, action);
            return @this;
        }
        //--------------
        public static string ConsoleRule(
            this string @this,
            string? markup = null,
            Spectre.Console.Justify justify = Spectre.Console.Justify.Left)
        {
            // Without markup the text itself is parsed as markup and is not escaped. With markup
            // the text is escaped and wrapped in the given style.
            Spectre.Console.AnsiConsole.Write(
                new Spectre.Console.Rule(markup == null ? @this : $"[{markup.Trim()}]{@this.EscapeMarkup()}[/]") {
                    Justification = justify
                });
            return @this;
        }
        public static string ConsolePanel(this string @this, string? markup = null, int horizontal = 0, int vertical = 0)
        {
            Spectre.Console.AnsiConsole.Write(
                new Spectre.Console.Panel(markup == null ? @this : $"[{markup.Trim()}]{@this.EscapeMarkup()}[/]") {
                    Padding = new Spectre.Console.Padding(horizontal, vertical)
                });
            return @this;
        }
        public static string ConsoleFiglet(this string @this, Spectre.Console.Color? color = null)
        {
            Spectre.Console.AnsiConsole.Write(new Spectre.Console.FigletText(@this).Color(color));
            return @this;
        }
        public static string ConsoleSelect(this IEnumerable<string> @this, string? title = null)
        {
            // An existing array is reused so the source is not enumerated a second time.
            var items = @this as string[] ?? @this.ToArray();
            return Spectre.Console.AnsiConsole.Prompt(
               new Spectre.Console.SelectionPrompt<string>()
                   .Title(title).AddChoices(items)
               );
        }
        
        public static int ConsoleSelectIndex(this IEnumerable<string> @this, string? title = null)
        {
            var items = @this as string[] ?? @this.ToArray();
            var text = Spectre.Console.AnsiConsole.Prompt(
               new Spectre.Console.SelectionPrompt<string>()
                   .Title(title).AddChoices(items)
               );
            // Returns the position of the first item equal to the chosen text. With duplicate
            // items, the earliest index is always returned.
            return items.Select((v, i) => new { v, i }).Where(v => v.v.Equals(text)).Select(v => v.i).First();
        }
        public static T ConsoleInput<T>(this string @this, bool allow_empty = true)
        {
            return Spectre.Console.AnsiConsole.Prompt(
                new Spectre.Console.TextPrompt<T>(@this) {
                    AllowEmpty = allow_empty
                });
        }
        /// <summary>
        /// The choices are enumerated twice, once by AddChoices and once by First. An empty
        /// sequence makes First throw. The first choice becomes the default answer.
        /// </summary>
        public static T ConsoleQuest<T>(this string @this, IEnumerable<T> choices) =>
        Spectre.Console.AnsiConsole.Prompt(
            new Spectre.Console.TextPrompt<T>(@this) {
                ShowChoices = true,
                ShowDefaultValue = true
            }.AddChoices(choices).DefaultValue(choices.First()));
        /// <summary>
        /// Typed characters are echoed as '*'.
        /// </summary>
        public static string ConsolePassword(this string @this) =>
        Spectre.Console.AnsiConsole.Prompt(
        new Spectre.Console.TextPrompt<string>(@this) {
            Mask = '*',
            IsSecret = true
        });
        public static T ConsoleJson<T>(this T @this)
        {
            // A null value prints the literal text "null" instead of serialized JSON. Both
            // branches end with a line break.
            if (@this != null)
            {
                var json = @this.ToJson();

                Spectre.Console.AnsiConsole.Write(new Spectre.Console.Json.JsonText(json));
            }
            else "null".ConsoleWrite();
            Console.WriteLine();
            return @this;
        }
        //------------
        public static string DirectoryCreate(this string @this)
        {
            Directory.CreateDirectory(@this);
            return @this;
        }
        public static string DirectoryDelete(this string @this)
        {
            if (Directory.Exists(@this)) Directory.Delete(@this, true);
            return @this;
        }
        public static string[] GetDirectories(this string @this) => Directory.GetDirectories(@this);
        public static string[] GetFiles(this string @this) => Directory.GetFiles(@this);
        /// <summary>
        /// Blocks with no timeout until one change occurs under the directory or any subdirectory.
        /// The watcher is disposed on return.
        /// </summary>
        public static WaitForChangedResult WatchDirectory(this string @this, string filter = "*")
        {
            using var watcher = new FileSystemWatcher {
                IncludeSubdirectories = true,
                Path = @this,
                Filter = filter
            };
            return watcher.WaitForChanged(WatcherChangeTypes.All);
        }
        //---------------
        public static T AsEnum<T>(this string value) where T : struct
        {
            // Parses names case-insensitively. Names that are not defined throw.
            return Enum.Parse<T>(value, true);
        }
        public static string AsString(this Exception? @this)
        {
            // Joins the messages of this exception and of every inner exception, outermost first,
            // separated by spaces.
            var rez = @this.Message.InList();
            for (var e = @this.InnerException; e != null; e = e.InnerException)
            {
                rez.Add(e.Message);
            }
            return rez.Join(" ");
        }
        //--------
        /// <summary>
        /// Проверяет существование файла в указанном пути и загружает его содержимое в виде строки.
        /// </summary>
        /// <param name="path">Путь к файлу, который необходимо прочитать.</param>
        /// <param name="encoding">Кодировка текста файла. Если не указано, используется UTF-8.</param>
        /// <returns>Строку, содержащую содержимое файла, или null, если файл не существует.</returns>
        public static string? FileReadAllText(this string path, Encoding? encoding = null) =>
            !File.Exists(path) ? null : File.ReadAllText(path, encoding ?? Encoding.UTF8);
        /// <summary>
        /// A null path fails File.Exists and returns null. A null token means no cancellation.
        /// </summary>
        public static async Task<string?> FileReadAllText(this Task<string?> async, Encoding? encoding = null, CancellationToken? cancel = null)
        {
            var path = await async;
            if (!File.Exists(path)) return null;
            return await File.ReadAllTextAsync(path, encoding ?? Encoding.UTF8, cancel ?? CancellationToken.None);
        }
        public static string[]? FileReadAllLines(this string path, Encoding? encoding = null) =>
            !File.Exists(path) ? null : File.ReadAllLines(path, encoding ?? Encoding.UTF8);
        public static async Task<string[]?> FileReadAllLines(this Task<string?> async, Encoding? encoding = null, CancellationToken? cancel = null)
        {
            var path = await async;
            return !File.Exists(path)
                ? null
                : await File.ReadAllLinesAsync(path, encoding ?? Encoding.UTF8, cancel ?? CancellationToken.None);
        }
        public static byte[]? FileReadAllBytes(this string path) => !File.Exists(path) ? null : File.ReadAllBytes(path);
        public static async Task<byte[]?> FileReadAllBytes(this string path, CancellationToken? cancel = null) =>
            !File.Exists(path) ? null : await File.ReadAllBytesAsync(path, cancel ?? CancellationToken.None);
        public static string? FileReadToStream(this string path, Stream stream)
        {
            if (File.Exists(path))
            {
                // Records where writing starts, so the stream is rewound to the start of the
                // copied data rather than to 0. A non-seekable stream is left at its end.
                var start = stream.CanSeek ? stream.Position : 0;
                using var reader = File.OpenRead(path);
                reader.CopyTo(stream);
                if (stream.CanSeek) stream.Seek(start, SeekOrigin.Begin);
            }
            // The path is returned whether or not the file existed. A missing file leaves the
            // stream untouched.
            return path;
        }
        public static async Task<string?> FileReadToStream(this Task<string?> @this, Stream stream, CancellationToken? cancel = null)
        {
            var path = await @this;
            if (!File.Exists(path)) return path;
            using var reader = File.OpenRead(path);
            var start = stream.CanSeek ? stream.Position : 0;
            await reader.CopyToAsync(stream, cancel ?? CancellationToken.None);
            if (stream.CanSeek) stream.Seek(start, SeekOrigin.Begin);
            return path;
        }
        public static MemoryStream FileReadStream(this string path)
        {
            // A missing file yields an empty stream at position 0.
            var result = new MemoryStream();
            path.FileReadToStream(result);
            return result;
        }
        public static async Task<MemoryStream> FileReadStream(this Task<string?> path, CancellationToken? cancel = null)
        {
            var result = new MemoryStream();
            await path.FileReadToStream(result, cancel);
            return result;
        }

        /// <summary>
        /// Извлекает имя файла без расширения из указанного полного пути.
        /// </summary>
        /// <param name="path">Путь к файлу, для которого нужно получить имя без расширения.</param>
        /// <returns>Имя файла без расширения.</returns>
        public static string? FileNameOnly(this string? path) => Path.GetFileNameWithoutExtension(path);

        /// <summary>
        /// Извлекает имя файла (с расширением) из указанного пути.
        /// </summary>
        /// <param name="path">Путь, откуда извлекается имя файла.</param>
        /// <returns>Имя файла с расширением.</returns>
        public static string? FileName(this string? path) => Path.GetFileName(path);
        //------------
        public static bool IsNullOrEmpty(this Guid? @this)=>@this == null || @this == Guid.Empty;
        public static bool IsEmpty(this Guid @this)=> @this == Guid.Empty;
        public static Guid ThrowIfEmpty(this Guid @this, string? message = null)
        {
            // With a null message, the text reads "error item of Boolean", because the check
            // throws on the bool result. Data["this"] then holds true.
            @this.IsEmpty().ThrowIfTrue(message);
            return @this;
        }
        public static Guid ThrowIfNullOrEmpty(this Guid? @this, string? message = null)
        {
            @this.IsNullOrEmpty().ThrowIfTrue(message);
            if (@this != null) return (Guid)@this;
            throw new Exception(message);
        }
        //-------------
        public static string AsString(this IEnumerable<char> @this) => new(@this as char[] ?? @this.ToArray());
        //----------------
        /// <summary>
        /// Перемешивает коллекцию в случайном порядке.
        /// </summary>
        /// <param name="this">Коллекция для перемешивания.</param>
        /// <typeparam name="T">Тип элементов в коллекции.</typeparam>
        /// <returns>Перемешанная коллекция.</returns>
        public static IEnumerable<T> Randomize<T>(this IEnumerable<T> @this)
        {
            // Assigns one random key per element. OrderBy is deferred, so every enumeration of the
            // result produces a new order.
            var random = new Random();
            return @this.OrderBy(_ => random.Next());
        }
        /// <summary>
        /// Приводит каждый элемент коллекции к указанному типу.
        /// </summary>
        /// <param name="this">Исходная коллекция.</param>
        /// <param name="force">Указывает, нужно ли принудительно привести позднюю привязку, даже если типы не заявлены явно.</param>
        /// <typeparam name="TR">Тип, к которому нужно привести элементы.</typeparam>
        /// <returns>Новая коллекция, содержащая элементы в указанном типе.</returns>
        public static IEnumerable<TR> SelectAsType<TR>(this IEnumerable @this, bool force = false) =>
            @this.Cast<object>().Select(v => v.AsType<TR>(force));
        /// <summary>
        /// Возвращает коллекцию, исключая все null элементы.
        /// </summary>
        /// <param name="this">Исходная коллекция.</param>
        /// <typeparam name="T">Тип элементов в коллекции.</typeparam>
        /// <returns>Новая коллекция, содержащая элементы в указанном типе.</returns>
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> @this) => @this.Where(v => v != null);
        public static bool NotAny<T>(this IEnumerable<T> @this) => !@this.Any();
        public static bool NotAny<T>(this IEnumerable<T> @this, Func<T, bool> @where) => !@this.Any(@where);
        /// <summary>
        /// A null source returns null without calling the method. An empty source returns an empty
        /// array, also without calling it.
        /// </summary>
        public static TThis[]? ActIfAny<TThis>(this IEnumerable<TThis>? @this, Action<TThis[]> method)
        {
            if (@this == null) return null;
            var rez = @this as TThis[] ?? @this.ToArray();
            if (rez.Length != 0) method(rez);
            return rez;
        }
        /// <summary>
        /// Any starts enumerating the source, so a lazy sequence is read here and again by whoever
        /// consumes the result.
        /// </summary>
        public static IEnumerable<T>? NullIfEmpty<T>(this IEnumerable<T>? @this) =>
            @this == null || !@this.Any() ? null : @this;
        /// <summary>
        /// Strings that contain only whitespace are dropped too, not just null or empty ones.
        /// </summary>
        public static IEnumerable<string> WhereNotNullOrEmpty(this IEnumerable<string?> @this) =>
        @this.WhereNot(string.IsNullOrWhiteSpace).Cast<string>();
        /// <summary>
        /// Drops null and Guid.Empty alike.
        /// </summary>
        public static IEnumerable<Guid> WhereNotNullOrEmpty(this IEnumerable<Guid?> @this) =>
        @this.WhereNot(v => v.IsNullOrEmpty()).Cast<Guid>();

        //-------------------
        public static IEnumerable<TR> SelectInstance<TR>(this IEnumerable<object> @this, Func<object[], IEnumerable<object>>? func = null)
        {
            foreach (var item in @this)
            {
                // func maps a one-item array to the constructor arguments. When func is null or
                // returns null, the item itself is the only argument. Instances are created
                // lazily, one per enumerated item.
                var param = func?.Invoke([item])?.ToArray() ?? [item];
                yield return (TR)Activator.CreateInstance(typeof(TR), param)!;
            }
        }
        /// <summary>
        /// Lazy: the action runs only as items are enumerated, and runs again on each
        /// re-enumeration. Because this is an iterator, the null check happens on first enumeration
        /// and then yields nothing.
        /// </summary>
        public static IEnumerable<T> DynamicForEach<T>(this IEnumerable<T> @this, Action<T> action)
        {
            if (@this == null) yield break;
            foreach (var item in @this)
            {
                action(item);
                yield return item;
            }
        }
        /// <summary>
        /// Runs eagerly, then returns the same source, so a lazy source is enumerated again by the
        /// caller.
        /// </summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> @this, Action<T> action)
        {
            foreach (var item in @this)
            {
                action(item);
            }
            return @this;
        }
        public static IEnumerable<T> ForEach<T, R>(this IEnumerable<T> @this, Func<T, R> action)
        {
            foreach (var item in @this)
            {
                action(item);
            }
            return @this;
        }

        /// <summary>
        /// Invoked by reflection with the item first and the extra params after it, in the order of
        /// the delegate method's parameters. Target is passed so that instance methods and closures
        /// work.
        /// </summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> @this, Delegate action, params object[] param)
        {
            foreach (var item in @this)
            {
                action.Method.Invoke(action.Target, new object?[] { item }.Concat(param).ToArray());
            }
            return @this;
        }

        public static async Task<IEnumerable<T>> ForEach<T>(this Task<IEnumerable<T>> async, Action<T> action) =>
            (await async).ForEach(action);

        public static async Task<T[]> ForEach<T>(this Task<T[]> async, Action<T> action)
        {
            var items = await async;
            foreach (var item in items) action(item);
            return items;
        }

        /// <summary>
        /// The source is materialized first, so each element is acted on once and the returned
        /// array is that same snapshot. An exception for one item goes to the handler, or is
        /// dropped when there is none, and the loop continues.
        /// </summary>
        public static T[] TryForEach<T>(this IEnumerable<T> @this, Action<T> action, Action<Exception>? exception = null)
        {
            var items = @this.ToArray();
            foreach (var item in items)
            {
                try
                {
                    action(item);
                }
                catch (Exception e)
                {
                    exception?.Invoke(e);
                }
            }
            return items;
        }
        /// <summary>
        /// Возвращает пустой IEnumerable, если исходный IEnumerable равен null.
        /// </summary>
        /// <param name="this">Исходный IEnumerable.</param>
        /// <typeparam name="T">Тип элементов в IEnumerable.</typeparam>
        /// <returns>Пустой IEnumerable, если исходный IEnumerable равен null.</returns>
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T>? @this) => @this ?? [];
        /// <summary>
        /// Creates one new T per item through its parameterless constructor. A null item yields an
        /// uncopied new T.
        /// </summary>
        public static IEnumerable<T> SelectCopy<T>(this IEnumerable<object> @this)
        {
            foreach (var item in @this)
            {
                var result = Activator.CreateInstance<T>();
                if (item != null) result.CopyPropertyValuesFrom(item);
                yield return result;
            }
        }
        /// <summary>
        /// Matching is case-insensitive through AsEquals. Null strings on either side never match.
        /// </summary>
        public static IEnumerable<string> WhereAsEquals(this IEnumerable<string> @this, params string[] values)
            => @this.Where(v => values.Any(x => x.AsEquals(v)));
        public static IEnumerable<T> WhereAsEquals<T>(this IEnumerable<T> @this, Func<T, string> read, params string[] values)
        => @this.Where(v => values.Any(x => x.AsEquals(read(v))));

        public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> @this, Func<T, bool> func) => @this.Where(v => !func(v));

        public static IEnumerable<object?> SelectPropertyValue(this IEnumerable<PropertyInfo?> @this, object source) =>
            @this.Select(v => v.GetValue(source));
        public static IEnumerable<T?> SelectPropertyValue<T>(this IEnumerable<PropertyInfo?> @this, object source)
            => @this.SelectPropertyValue(source).Cast<T>();
        //--------
        public static IEnumerable<string> WhereRegex(this IEnumerable<string> @this, string pattern) =>
            @this.Where(v => Regex.IsMatch(v, pattern));
        public static IEnumerable<Match> SelectMatches(this IEnumerable<string> @this, string pattern) =>
            @this.SelectMany(v => Regex.Matches(v, pattern));

        //-----------
        /// <summary>
        /// Проверяет, равно ли значение int 0, и возвращает defaultValue в противном случае. Если значение не равно 0, возвращает само значение.
        /// </summary>
        /// <param name="this">Проверяемое значение int.</param>
        /// <param name="defaultValue">Значение, которое будет возвращено, если this равно 0.</param>
        /// <returns>Если this равно 0, возвращает defaultValue; в противном случае возвращает this.</returns>
        public static int RetIf0(this int @this, int defaultValue) => @this == 0 ? defaultValue : @this;
        //------------------
        public static List<T> InList<T>(this T @this) => [@this];
        public static List<T> AddItem<T>(this List<T> @this, IEnumerable<T> value)
        {
            @this.AddRange(value);
            return @this;
        }
        public static List<T> AddItem<T>(this List<T> @this, T value)
        {
            @this.Add(value);
            return @this;
        }
        /// <summary>
        /// Выполнение любого метода <c>Action(This)</c>
        /// </summary>
        /// <param name="this">Любой обьект [TThis]</param>
        /// <param name="action">Метод <c>Action(TThis)</c> .</param> 
        /// <typeparam name="TThis">Тип переданного объекта.</typeparam>
        /// <returns>Исходный обьект: <c>This</c>.</returns>
        public static T Act<T>(this T @this, Action<T> action)
        {
            action(@this);
            return @this;
        }
        /// <summary>
        /// Выполнение любого метода <c>Action(This, ...)</c>
        /// </summary>
        /// <param name="this">Любой обьект [TThis]</param>
        /// <param name="action">Метод <c>Action(TThis)</c> .</param> 
        /// <typeparam name="TThis">Тип переданного объекта.</typeparam>
        /// <returns>Исходный обьект: <c>This</c>.</returns>
        public static T Act<T>(this T @this, Delegate action, params object[] param)
        {
            // The argument array has one slot per parameter of the delegate method: @this goes
            // first, then param in order. Missing trailing arguments stay null. Passing more
            // params than there are remaining parameters throws IndexOutOfRangeException. For
            // example, M(T a, int b, string c) called with one extra value receives null for c.
            var p = action.Method.GetParameters();
            var vals = new object[p.Length];
            vals[0] = @this;
            for (var i = 0; i < param.Length; i++) vals[i + 1] = param[i];
            action.Method.Invoke(action.Target, vals);
            return @this;
        }
        /// <summary>
        /// Выполнение любого метода <c>Action&lt;T&gt;(T)</c> после выполения Task
        /// </summary>
        /// <param name="async">Task </param>
        /// <param name="action">Метод <c>Action&lt;T&gt;(T)</c> .</param> 
        /// <typeparam name="T">Тип возвращаемого обьекта Task.</typeparam>
        /// <returns>Task.</returns>
        public static async Task<T> ActAsync<T>(this Task<T> async, Func<T, Task> action)
        {
            var rez = await async;
            await action(rez);
            return rez;

        }
        public static async Task<T> ActAsync<T>(this Task<T> async, Action<T> action)
        {
            var rez = await async;
            action(rez);
            return rez;

        }
        /// <summary>
        /// Выполнение любого метода <c>Action(This)</c> при условии
        /// </summary>
        /// <param name="this">Любой обьект [<c>TThis</c>]</param>
        /// <param name="where">должно быть <c>true</c>.</param>
        /// <param name="method">Метод <c>Action(T)</c> .</param> 
        /// <typeparam name="T">Тип переданного объекта.</typeparam>
        /// <returns>Исходный обьект: <c>This</c>.</returns>
        public static T ActWhere<T>(this T @this, bool where, Action<T> method)
        {
            // The condition is evaluated by the caller before this call; only the action is
            // conditional.
            if (where) method(@this);
            return @this;
        }
        public static async Task<T> ActWhere<T>(this Task<T> task, bool where, Action<T> method)
        {
            var rez = await task;
            rez.ActWhere(where, method);
            return rez;
        }
        /// <summary>
        /// Выполнение любого метода <c>Action(This)</c> при условии
        /// </summary>
        /// <param name="this">Любой обьект [<c>TThis</c>]</param>
        /// <param name="where">должно быть <c>true</c>.</param>
        /// <param name="method">Метод <c>Action(T)</c> .</param> 
        /// <typeparam name="T">Тип переданного объекта.</typeparam>
        /// <returns>Исходный обьект: <c>This</c>.</returns>
        public static T ActWhere<T>(this T @this, Func<T, bool> @where, Action<T> method) =>
            @this.ActWhere(@where(@this), method);

        public static async Task<T> ActWhere<T>(this Task<T> task, Func<T, bool> @where, Action<T> method)
        {
            var rez = await task;
            rez.ActWhere(@where, method);
            return rez;
        }
        /// <summary>
        /// Выполнение любого метода <c>Action(This)</c> при условии equals null
        /// </summary>
        /// <param name="this">Любой обьект [<c>TThis</c>]</param>
        /// <param name="method">Метод <c>Action(T)</c> .</param> 
        /// <typeparam name="T">Тип переданного объекта.</typeparam>
        /// <returns>Исходный обьект: <c>This</c>.</returns>
        public static T ActIfNull<T>(this T @this, Action method) where T : class =>
            @this.ActWhere(v => v == null, (v) => method());
        public static async Task<T> ActIfNull<T>(this Task<T> task, Action method) where T : class =>
            (await task).ActIfNull(method);
        /// <summary>
        /// Выполнение любого метода <c>Action(This)</c> при условии not equals null
        /// </summary>
        /// <param name="this">Любой обьект [<c>TThis</c>]</param>
        /// <param name="method">Метод <c>Action(T)</c> .</param> 
        /// <typeparam name="T">Тип переданного объекта.</typeparam>
        /// <returns>Исходный обьект: <c>This</c>.</returns>
        public static T ActIfNotNull<T>(this T @this, Action<T> method) =>
            @this.ActWhere(v => v != null, (v) => method(v));
        public static async Task<T> ActIfNotNull<T>(this Task<T> task, Action<T> method) =>
            (await task).ActIfNotNull(method);
        /// <summary>
        /// Выполнение любого метода <c>Action(This)</c> при условии
        /// </summary>
        /// <param name="this">Любой обьект [<c>TThis</c>]</param>
        /// <param name="where">должно быть <c>false</c>.</param>
        /// <param name="method">Метод <c>Action(T)</c> .</param> 
        /// <typeparam name="T">Тип переданного объекта.</typeparam>
        /// <returns>Исходный обьект: <c>This</c>.</returns>
        public static T ActWhereNot<T>(this T @this, bool where, Action<T> method) => @this.ActWhere(!where, method);
        public static async Task<T> ActWhereNot<T>(this Task<T> task, bool where, Action<T> method) =>
            (await task).ActWhereNot(where, method);
        /// <summary>
        /// Выполнение любого метода <c>Action(This)</c> при условии
        /// </summary>
        /// <param name="this">Любой обьект [<c>TThis</c>]</param>
        /// <param name="where">должно быть <c>false</c>.</param>
        /// <param name="method">Метод <c>Action(T)</c> .</param> 
        /// <typeparam name="T">Тип переданного объекта.</typeparam>
        /// <returns>Исходный обьект: <c>This</c>.</returns>
        public static T ActWhereNot<T>(this T @this, Func<bool> where, Action<T> method) => @this.ActWhereNot(where(), method);
        public static async Task<T> ActWhereNot<T>(this Task<T> task, Func<bool> where, Action<T> method) =>
        (await task).ActWhereNot(where, method);

        /// <summary>
        /// Производит операцию над каждым элементом коллекции и возвращает измененный элемент коллекции.
        /// </summary>
        /// <param name="this">Коллекция элементов.</param>
        /// <param name="method">Метод, представляющий действие, которое необходимо выполнить над каждым элементом.</param>
        /// <typeparam name="T">Тип элементов коллекции.</typeparam>
        /// <returns>Измененная коллекция элементов.</returns>
        public static IEnumerable<T> SelectAct<T>(this IEnumerable<T> @this, Delegate method, params object[] param) => @this.Select((v) => {
            // Same argument layout as Act. The delegate's return value is discarded and the item
            // is returned. Runs lazily, once per enumeration.
            var p = method.Method.GetParameters();
            var vals = new object[p.Length];
            vals[0] = v;
            for (var i = 0; i < param.Length; i++) vals[i + 1] = param[i];
            method.Method.Invoke(method.Target, vals);
            return v;
        });
        //--------------------
        public static bool Not(this bool @this) => !@this;
        /// <summary>
        /// Both operands are already evaluated as arguments, so there is no short-circuit.
        /// </summary>
        public static bool And(this bool @this, bool value) => @this & value;
        public static bool Or(this bool @this, bool value) => @this | value;
        public static bool FalseIfNull(this bool? @this) => @this.GetValueOrDefault();
        public static bool TrueIfNull(this bool? @this) => @this.GetValueOrDefault(true);
        /// <summary>
        /// Maps true to null and false to false. In the nullable overload, null counts as true and
        /// so maps to null.
        /// </summary>
        public static bool? NullIfTrue(this bool @this) => !@this ? false : null;
        public static bool? NullIfTrue(this bool? @this) => !@this.GetValueOrDefault(true) ? false : null;
        /// <summary>
        /// Maps true to true and false to null. In the nullable overload, null maps to null.
        /// </summary>
        public static bool? NullIfFalse(this bool @this) => @this ? true : null;
        public static bool? NullIfFalse(this bool? @this) => @this.GetValueOrDefault() ? true : null;

        //------------------
        /// <summary>
        /// Выполнение любого метода <c>Func(This)</c>
        /// </summary>
        /// <param name="this">Любой обьект [<c>T</c>]</param>
        /// <param name="func">Метод <c>Func(T)</c> .</param> 
        /// <typeparam name="T">Тип переданного объекта.</typeparam>
        /// <typeparam name="TR">Тип возвращаемого объекта.</typeparam>
        /// <returns>Любой обьект: <c>TR</c>.</returns>
        public static TR Func<T, TR>(this T @this, Func<T, TR> action) => action(@this);

        public static async Task<TR> Func<T, TR>(this Task<T> @this, Func<T, TR> action) =>
            (await @this).Func(action);
        /// <summary>
        /// Returns the task from the async function without awaiting it.
        /// </summary>
        public static Task<TR> Func<T, TR>(this T @this, Func<T, Task<TR>> action) => action(@this);
        /// <summary>
        /// Выполнение любого метода <c>Func(T)</c> при условии
        /// </summary>
        /// <param name="this">Любой обьект [<c>T</c>]</param>
        /// <param name="where">должно быть <c>true</c>.</param>
        /// <param name="func">Метод <c>Func(T)</c> .</param> 
        /// <typeparam name="T">Тип переданного объекта.</typeparam>
        /// <returns>Любой обьект: <c>T</c> | <c>This</c>.</returns>
        public static T FuncWhere<T>(this T @this, Func<T, bool> where, Func<T, T> func) =>
            where(@this) ? func(@this) : @this;
        /// <summary>
        /// Приводит IEnumerable к объектам заданного типа, применяя указанную операцию к каждому элементу.
        /// </summary>
        /// <typeparam name="R">Тип, к которому нужно привести каждый элемент коллекции.</typeparam>
        /// <param name="this">Исходный IEnumerable.</param>
        /// <param name="method">Метод, представляющий операцию, которую нужно выполнить над каждым элементом.</param>
        /// <param name="param">Дополнительные параметры для операции.</param>
        /// <returns>IEnumerable, содержащий результаты приведения.</returns>
        public static IEnumerable<R> SelectFunc<R>(this IEnumerable<object> @this, Delegate method, params object[] param) => @this.Select((v, i) => {
            // The reflected result is boxed, and Cast<R> throws InvalidCastException when it is
            // not an R.
            var p = method.Method.GetParameters();
            var vals = new object[p.Length];
            vals[0] = v;
            for (var j = 0; j < param.Length; j++) vals[j + 1] = param[j];
            return method.Method.Invoke(method.Target, vals);
        }).Cast<R>();
        //--
        public static T Out<T>(this T @this, out T @out)
        {
            @out = @this;
            return @this;
        }
        public static T Out<T, TP>(this T @this, Expression<Func<T, TP>> prop, out TP @out)
        {
            // Only a direct member access such as v => v.Name yields a name; any other expression
            // gives default. The name must be a public property of T, otherwise First throws.
            var propertyName = (prop.Body as MemberExpression)?.Member.Name;
            @out = propertyName == null
                ? default!
                : (TP)typeof(T).GetProperties().First(v => v.Name == propertyName).GetValue(@this);
            return @this;
        }
        public static IEnumerable<T> Out<T>(this IEnumerable<T> @this, int index, out T @out)
        {
            var items = @this as T[] ?? @this.ToArray();
            // An index outside the range gives default instead of throwing. The source is
            // materialized once and that array is returned, so the caller does not enumerate it
            // again.
            @out = index >= 0 && index < items.Length
                ? items[index]
                : default!;
            return items;
        }
        public static IEnumerable<T> Out<T, TP>(this IEnumerable<T> @this, int index, Expression<Func<T, TP>> prop, out TP @out)
        {
            var items = @this as T[] ?? @this.ToArray();
            var propertyName = (prop.Body as MemberExpression)?.Member.Name;

            @out =
                index >= 0 && index < items.Length && propertyName != null
                    ? (TP)typeof(T).GetProperties().First(v => v.Name == propertyName).GetValue(items[index])
                    : default!;
            return items;
        }
        public static void Throw<T>(this T? @this, params object?[] @params)
        {
            // The first string in params is the message, defaulting to "error item of " plus the
            // type name. The first Exception in params is the one thrown, and then any string is
            // not used as its message.
            var message = @params.OfType<string>().FirstOrDefault() ?? "error item of " + typeof(T).Name;
            var exception = @params.OfType<Exception>().FirstOrDefault() ?? new Exception(message);
            // The checked value is stored under the key "this", alongside the entries added below.
            exception.Data["this"] = @this;
            // Each remaining non-null param adds its public properties to Data, keyed by property
            // name, and array params are flattened first. The type checks are exact, so an
            // Exception subclass passes them and its own properties are copied too. A later
            // property with the same name overwrites an earlier one.
            var properties = @params
                .WhereNotNull()
                .Select(value => new { type = value.GetType(), value })
                .Where(v => v.type != typeof(Exception))
                .Where(v => v.type != typeof(string))
                .SelectMany(v => v.type.IsArray ? (object[])v.value : [v.value])
                .SelectMany(obj => obj.GetType().GetProperties()
                    .Select(v => new { Name = v.Name, Value = v.GetValue(obj) })).ToArray();
            foreach (var property in properties) exception.Data[property.Name] = property.Value;
            throw exception;
        }
        public static async Task Throw<T>(this Task<T> task, params object?[] @params) =>
        (await task).Throw(@params);
        /// <summary>
        /// Вызывает исключение, если выражение равно true.
        /// </summary>
        /// <param name="this">Исключаемое значение. Оно не будет возвращено.</param>
        /// <param name="where">Выражение, определяющее, следует ли вызвать исключение.</param>
        /// <param name="params">Дополнительные параметры для диагностики.
        /// В качестве дополнительных диагностических параметров можно добавить строку как текст исключения.
        /// Также можно передать любые другие объекты произвольной формы, где типы указанных значений <see cref="KeyValuePair{TKey,TValue}"/> будут являться ключами <see cref="Exception.Data"/>, соответствующие value - значениями <see cref="Exception.Data"/>.
        /// </param>
        /// <typeparam name="T">Тип исключаемого значения.</typeparam>
        /// <returns>Значение, переданное в параметре <c>@this</c>.</returns>
        public static T ThrowWhere<T>(this T @this, bool @where, params object?[] @params)
        {
            // Throw never returns normally, so @this is returned only when the condition is false.
            if (@where) @this.Throw(@params);
            return @this;
        }
        /// <summary>
        /// Асинхронно ожидает завершения указанной задачи. Если условие @where равно true, то вызывается исключение.
        /// </summary>
        /// <typeparam name="T">Тип результата задачи.</typeparam>
        /// <param name="task">Задача, которую нужно ожидать.</param>
        /// <param name="where">Условие, при котором будет вызвано исключение.</param>
        /// <param name="params">Дополнительные параметры для вызова исключения.</param>
        /// <returns>Задача, содержащая результат.</returns>
        public static async Task<T> ThrowWhere<T>(this Task<T> task, bool @where, params object?[] @params) =>
        (await task).ThrowWhere(@where, @params);
        /// <summary>
        /// Выбрасывает исключение, если указанный предикат возвращает значение true.
        /// </summary>
        /// <param name="this">Исключаемое значение. Оно не будет возвращено.</param>
        /// <param name="where">Предикат для проверки условия.</param>
        /// <param name="param">Дополнительные параметры для диагностики.
        /// В качестве дополнительных диагностических параметров можно добавить строку как текст исключения.
        /// Также можно передать любые другие объекты произвольной формы, где типы указанных значений <see cref="KeyValuePair{TKey,TValue}"/> будут являться ключами <see cref="Exception.Data"/>, соответствующие value - значениями <see cref="Exception.Data"/>.
        /// </param>
        /// <typeparam name="T">Тип исключаемого значения.</typeparam>
        /// <returns>Значение, переданное в параметре <c>@this</c>.</returns>
        public static T ThrowWhere<T>(this T @this, Func<T, bool> @where, params object?[] param) =>
            @this.ThrowWhere(@where(@this), param);
        /// <summary>
        /// Асинхронно выбрасывает исключение, если указанный предикат возвращает значение true.
        /// </summary>
        /// <param name="task">Задача.</param>
        /// <param name="where">Предикат для проверки условия.</param>
        /// <param name="param">Дополнительные параметры для диагностики.
        /// В качестве дополнительных диагностических параметров можно добавить строку как текст исключения.
        /// Также можно передать любые другие объекты произвольной формы, где типы указанных значений <see cref="KeyValuePair{TKey,TValue}"/> будут являться ключами <see cref="Exception.Data"/>, соответствующие value - значениями <see cref="Exception.Data"/>.
        /// </param>
        /// <typeparam name="T">Тип исключаемого значения.</typeparam>
        /// <returns>Значение, полученное от задачи task.</returns>
        public static async Task<T> ThrowWhere<T>(this Task<T> task, Func<T, bool> @where, params object?[] param) =>
        (await task).ThrowWhere(@where, param);
        //---
        /// <summary>
        /// Получает полное имя метода, включая имя типа, в качестве строки.
        /// </summary>
        /// <param name="this">Метод, для которого нужно получить имя.</param>
        /// <returns>Полное имя метода.</returns>
        public static string? FullName(this MethodInfo @this) => @this.DeclaringType?.FullName + "." + @this.Name;
        /// <summary>
        /// Фильтрует методы, отвечающие условию наличия атрибута заданного типа <typeparamref name="TAttributes"/>.
        /// </summary>
        /// <typeparam name="TAttributes">Тип атрибута, который должен иметь метод.</typeparam>
        /// <param name="this">Коллекция методов.</param>
        /// <param name="inherit">Определяет, учитывать ли унаследованные атрибуты.</param>
        /// <returns>Коллекция методов, удовлетворяющих заданному условию.</returns>
        public static IEnumerable<MethodInfo> WhereHasAttribute<TAttributes>(this IEnumerable<MethodInfo> @this, bool inherit = false) =>
            @this.Where(v => v.GetCustomAttributes(typeof(TAttributes), inherit).Any());
        public static TAttribute? GetCustomAttribute<TAttribute>(this MethodInfo @this) =>
            @this.GetCustomAttributes().OfType<TAttribute>().FirstOrDefault();
        public static IEnumerable<TAttribute> GetCustomAttributes<TAttribute>(this MethodInfo @this) =>
            @this.GetCustomAttributes().OfType<TAttribute>();
        /// <summary>
        /// Вызывает метод и возвращает его результат. Если результат метода является задачей (Task), то метод ожидает завершения задачи и возвращает результат задачи.
        /// </summary>
        /// <param name="this">MethodInfo метода, который нужно вызвать.</param>
        /// <param name="parameters">Массив аргументов, передаваемых в метод.</param>
        /// <param name="obj">Объект, вызывающий метод.</param>
        /// <returns>Результат выполнения метода. Если результат метода является задачей, то вызов метода будет возвращать результат задачи.</returns>
        public static object? InvokeTaskResult(this MethodInfo @this, object?[] parameters, object? obj = null)
        {
            // A null result, such as from a void method, returns null before the return type is
            // inspected.
            var task = @this.Invoke(obj, parameters);
            if (task == null) return null;
            var type = @this.ReturnParameter?.ParameterType;
            if (type == null) return null;
            // Only the declared return type is inspected. A plain Task is waited on and yields
            // null. A type whose name starts with "Task" is treated as Task<T>, and its Result is
            // read by reflection after Wait. Wait blocks the calling thread and reports failures
            // wrapped in AggregateException.
            if (type == typeof(Task))
            {
                ((Task)task).Wait();
                return null;
            }
            else if (type.Name.StartsWith("Task"))
            {
                var tsk = (Task)task;
                tsk.Wait();
                return tsk.GetPropertyValue("Result");
            }
            else return task;
        }
        public static async Task<object?> InvokeTaskResultAsync(this MethodInfo @this, object?[] parameters, object? obj = null)
        {
            var task = @this.Invoke(obj, parameters);
            if (task == null) return null;
            var type = @this.ReturnParameter?.ParameterType;
            if (type == null) return null;
            if (type == typeof(Task))
            {
                // Awaiting rethrows the task's own exception, unlike Wait in the synchronous
                // version.
                await task.AsType<Task>();
                return null;
            }
            else if (type.Name.StartsWith("Task"))
            {
                var tsk = task.AsType<Task>();
                await tsk;
                return tsk.GetPropertyValue("Result");
            }
            else return task;
        }
        //---------------
        /// <summary>
        /// Asynchronously checks if the specified object is null and throws an exception if it is.
        /// </summary>
        /// <typeparam name="T">The type of the object being checked.</typeparam>
        /// <param name="this">The task containing the object being checked.</param>
        /// <param name="params">Additional parameters that can be passed to customize the exception thrown.</param>
        /// <returns>A task representing the asynchronous operation. The task will return the checked object if it is not null.</returns>
        /// <exception cref="NullReferenceException">Thrown when the object is null.</exception>
        public static T ThrowIfNull<T>(this T @this, params object?[] @params) =>
            @this.ThrowWhere(v => v == null, @params);
        public static async Task<T> ThrowIfNull<T>(this Task<T> @async, params object?[] @params) =>
(await @async).ThrowIfNull(@params);
        /// <summary>
        /// Проверяет, является ли значение <paramref name="this"/> равным null, и возвращает значение по умолчанию, если это так. В противном случае возвращает исходное значение.
        /// </summary>
        /// <typeparam name="T">Тип значения.</typeparam>
        /// <param name="this">Значение, которое нужно проверить на null.</param>
        /// <param name="defaultValue">Значение, которое будет возвращено, если <paramref name="this"/> равно null.</param>
        /// <returns>Если <paramref name="this"/> равно null, возвращает значение <paramref name="defaultValue"/>; в противном случае возвращает исходное значение <paramref name="this"/>.</returns>
        public static T? RetIfNull<T>(this T @this, T defaultValue) where T:class => @this ?? defaultValue;
        /// <summary>
        /// Проверяет, является ли значение null, и возвращает defaultValue, если так. В противном случае возвращает исходное значение.
        /// </summary>
        /// <typeparam name="T">Тип значения</typeparam>
        /// <param name="this">Значение, которое нужно проверить на null</param>
        /// <param name="defaultValue">Функция, которая будет вызвана, если значение равно null. Возвращаемое значение будет использовано как значение по умолчанию</param>
        /// <returns>Если значение не равно null, возвращает исходное значение. В противном случае вызывает функцию defaultValue и возвращает ее результат</returns>
        public static T? RetIfNull<T>(this T @this, Func<T> defaultValue) where T : class =>
            @this ?? defaultValue?.Invoke();

        /// <summary>
        /// Выполнение любого метода <c>Func(This)</c> при условии equals null
        /// </summary>
        /// <param name="this">Промис, содержащий любой обьект [<c>T</c>]</param>
        /// <param name="defaultValue">Значение по умолчанию, если исходный обьект равен null.</param> 
        /// <typeparam name="T">Тип возвращаемого объекта.</typeparam>
        /// <returns>Любой обьект: <c>T</c> или <c>TDefault</c>.</returns>
        public static async Task<T?> RetIfNullAsync<T>(this Task<T> @this, T defaultValue) where T : class => (await @this) ?? defaultValue;
        /// <summary>
        /// Создает новый экземпляр (<see cref="T">Класса</see>), если входной объект равен null.
        /// </summary>
        /// <param name="this">Входной объект.</param>
        /// <typeparam name="T">Тип создаваемого объекта.</typeparam>
        /// <returns>Существующий или новый экземпляр класса.</returns>
        public static T CreateIfNull<T>(this T? @this)
            => @this ?? Activator.CreateInstance<T>();
        /// <summary>
        /// Создает новый экземпляр класса <see cref="T"/>, если входной объект равен null.
        /// </summary>
        /// <param name="async">Входной объект.</param>
        /// <typeparam name="T">Тип создаваемого объекта.</typeparam>
        /// <returns>Существующий или новый экземпляр класса.</returns>
        public static async Task<T> CreateIfNull<T>(this Task<T?> @async)
            => (await @async).CreateIfNull();
        //---
        private static TThis SetProperty<TThis, TValue>(this TThis @this, string? name, TValue? value)
        {

            // A null name, from a non-member expression, changes nothing. Otherwise every runtime
            // property whose name matches case-insensitively is set, and SetValue throws when
            // there is no setter or the type does not match.
            if (name != null)
                @this.Props().Where(v => v.Name.AsEquals(name))
                .ForEach(v => v.SetValue(@this, value));
            return @this;
        }

        public static T SetProperty<T, TP, TV>(this T @this, Expression<Func<T, TP>> prop, TV value) =>
        @this.SetProperty((prop.Body as MemberExpression)?.Member.Name, value);

        public static async Task<T> SetProperty<T, TP, TR>(this Task<T> @this, Expression<Func<T, TP>> prop, TR value) =>
            (await @this).SetProperty(prop,value);
        //----------
        public static object? GetPropertyValue(this object? @this, string name) => @this == null ? null :
        @this.GetType().GetProperties().Where((v) => v.Name == name).SelectPropertyValue(@this).FirstOrDefault();
        public static T? GetPropertyValue<T>(this object? @this, string name) where T : class => @this?.GetType().GetProperties().Where((v) => v.Name == name).SelectPropertyValue<T>(@this).FirstOrDefault();

        /// <summary>
        /// Получает свойства заданного объекта.
        /// </summary>
        /// <typeparam name="TThis">Тип объекта.</typeparam>
        /// <param name="this">Объект.</param>
        /// <returns>Массив свойств объекта.</returns>
        public static PropertyInfo[] Props<TThis>(this TThis @this) => @this?.GetType().GetProperties() ?? [];

        /// <summary>
        /// Joins the runtime properties of both objects by name, using the comparer or default
        /// string equality when it is null. A value is copied only when the destination property is
        /// writable and the value is null or assignable. A null source value therefore overwrites
        /// the destination with null.
        /// </summary>
        public static R CopyPropertyValuesFrom<T, R>(this R destination, T source, IEqualityComparer<string>? comparer = null) => destination.Act((d) => {
            destination.Props().Join(source.Props(),
                (prop) => prop.Name,
                (val) => val.Name,
                (prop, val) => new { value = val.GetValue(source), prop },comparer)
                .Where(v => v.prop.CanWrite && (v.value == null || v.prop.PropertyType.IsInstanceOfType(v.value)))
                .ForEach(v => v.prop.SetValue(destination, v.value));
        });
        public static TR CopyPropertyValuesTo<T, TR>(this T source, TR destination) =>
            destination.CopyPropertyValuesFrom(source);
        public static async Task<TR> CopyPropertyValuesTo<T, TR>(this Task<T> source, TR destination) =>
            (await source).CopyPropertyValuesTo(destination);
        public static async Task<TR> CopyPropertyValuesFrom<T, TR>(this Task<TR> destination, T source) =>
        (await destination).CopyPropertyValuesFrom(source);
        /// <summary>
        /// Запускает указанный метод на объекте.
        /// </summary>
        /// <param name="this">Объект, на котором нужно запустить метод.</param>
        /// <param name="name">Имя метода.</param>
        /// <param name="param">Параметры метода.</param>
        public static void RunAction(this object @this, string name, params object[] param) =>
        @this.GetType().GetMethods().Where(v => v.Name.AsEquals(name)).TryForEach(v => v.Invoke(@this, param));
        /// <summary>
        /// Запускает указанный метод над объектом.
        /// </summary>
        /// <param name="this">Объект, над которым будет запущен метод.</param>
        /// <param name="name">Имя метода.</param>
        /// <param name="param">Параметры метода.</param>
        /// <returns>Объект, над которым был запущен метод.</returns>
        public static T? RunAction<T>(this T? @this, string name, params object[] param)
        {
            // A null instance is returned as is, and nothing is invoked.
            if (@this != null)
                @this.GetType()
                    .GetMethods()
                    .Where(v => name.AsEquals(v.Name))
                    .TryForEach(v => v.Invoke(@this, param));
            return @this;
        }
        /// <summary>
        /// Выполняет указанный метод для объекта и возвращает результат выполнения.
        /// </summary>
        /// <param name="this">Объект, для которого нужно выполнить метод.</param>
        /// <param name="name">Имя метода.</param>
        /// <param name="param">Параметры метода.</param>
        /// <returns>Результат выполнения метода.</returns>
        public static TR RunFunction<TR>(this object @this, string name, params object[] param) =>
        @this.GetType().GetMethods().Where(v => v.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase)).Select(v => v.Invoke(@this, param)).FirstOrDefault().AsType<TR>();
        /// <summary>
        /// Объединяет текущую строку с дополнительными строковыми элементами, используя символ разделителя для создания полного пути.
        /// </summary>
        /// <param name="this">Текущая строка.</param>
        /// <param name="arr">Дополнительные строковые элементы.</param>
        /// <returns>Полный путь, созданный путем объединения текущей строки с дополнительными строковыми элементами.</returns>
        public static string PathCombine(this string @this, params string[] @arr) =>
    Path.Combine(@arr.Prepend(@this).ToArray());
        /// <summary>
        /// Разделяет строку на массив подстрок, используя символ разделителя каталогов.
        /// </summary>
        /// <param name="this">Строка, которую нужно разделить.</param>
        /// <param name="splitOptions">Опции разделения строки.</param>
        /// <returns>Массив подстрок, полученных в результате разделения строки.</returns>
        public static string[] PathSplit(this string @this, StringSplitOptions splitOptions = StringSplitOptions.None) =>
       @this.Split(Path.DirectorySeparatorChar, splitOptions);
        /// <summary>
        /// Null or whitespace input returns no matches before any regex runs. Otherwise the pattern
        /// is evaluated twice.
        /// </summary>
        public static IEnumerable<Match> RegexMatches(this string @this, string pattern, RegexOptions options = RegexOptions.None) =>
    @this.RegexIsMatch(pattern, options) ? new Regex(pattern, options).Matches(@this) : [];
        public static Match RegexMatch(this string @this, string pattern, RegexOptions options = RegexOptions.None) =>
      Regex.Match(@this, pattern, options);
        public static async Task<Match> RegexMatch(this Task<string?> @this, string pattern, RegexOptions options = RegexOptions.None) =>
            (await @this).RegexMatch(pattern, options);
        public static bool RegexIsMatch(this string? @this, string pattern, RegexOptions options = RegexOptions.None) =>
            !string.IsNullOrWhiteSpace(@this) && Regex.IsMatch(@this, pattern, options);
        public static async Task<bool> RegexIsMatch(this Task<string?> @this, string pattern, RegexOptions options = RegexOptions.None) =>
            (await @this).RegexIsMatch(pattern, options);
        public static string RegexReplace(this string @this, string pattern, string replace = "", RegexOptions options = RegexOptions.None) =>
    Regex.Replace(@this, pattern, replace, options);
        /// <summary>
        /// Разворачивает escape-последовательности в строке.
        /// </summary>
        /// <param name="this">Текущая строка, содержащая escape-последовательности.</param>
        /// <returns>Строка с разворачиванными escape-последовательностями.</returns>
        public static string Unescape(this string @this) => Regex.Unescape(@this);
        public static string Escape(this string @this) => Regex.Escape(@this);


        // ---------
        public static byte[] AsBytes(this Stream @this, int bufferSize = 4096)
        {
            // A seekable stream is read from position 0, and its original position is restored in
            // the finally block, even on error. A non-seekable stream is read from its current
            // position to the end.
            var start = 0L;
            if (@this.CanSeek)
            {
                start = @this.Position;
                @this.Position = 0;
            }
            try
            {
                // bufferSize must be positive. With 0, the first Read asks for zero bytes, returns
                // 0, and the result is an empty array.
                var buffer = new byte[bufferSize];
                var length = 0;
                int cnt;
                // When the buffer fills, one byte is probed with ReadByte. At end of stream, the
                // next Read asks for 0 bytes and the loop ends. Otherwise the buffer doubles and
                // keeps that byte. For example, a 5000-byte stream read with 4096 grows to 8192 at
                // byte 4097, and the buffer is trimmed to 5000 afterwards.
                while ((cnt = @this.Read(buffer, length, buffer.Length - length)) > 0)
                {
                    length += cnt;
                    if (length != buffer.Length) continue;
                    var @byte = @this.ReadByte();
                    if (@byte == -1) continue;

                    var array = new byte[buffer.Length * 2];
                    Buffer.BlockCopy(buffer, 0, array, 0, buffer.Length);
                    Buffer.SetByte(array, length, (byte)@byte);
                    buffer = array;
                    length++;
                }
                var rez = buffer;
                // A stream whose length exactly equals the buffer size is returned without a
                // trimming copy.
                if (buffer.Length != length)
                {
                    rez = new byte[length];
                    Buffer.BlockCopy(buffer, 0, rez, 0, length);
                }
                return rez;
            }
            finally
            {
                if (@this.CanSeek)
                {
                    @this.Position = start;
                }
            }
        }
        public static async Task<byte[]> AsBytes(this Task<Stream> async, int bufferSize = 4096) =>
            (await async).AsBytes(bufferSize);
        public static async Task<Stream> WriteJsonAsync<T>(this Stream @this, T value, JsonSerializerOptions? jso,
            CancellationToken cancel = default)
        {
            // A null value writes nothing and leaves the stream unchanged. Without explicit
            // options, the shared relaxed-escaping options are used.
            if (value != null)
                await JsonSerializer.SerializeAsync(@this, value, jso ?? SerializeOptions, cancel);
            return @this;
        }
        public static async Task<Stream> WriteJsonAsync<T>(this Stream @this, T value,
            CancellationToken cancel = default) =>
    await @this.WriteJsonAsync(value, null, cancel);
        public static async Task<Stream> WriteJsonAsync<T>(this Task<Stream> async, T value,
    JsonSerializerOptions jso, CancellationToken cancel = default) =>
    await (await async).WriteJsonAsync(value, jso, cancel);
        public static async Task<Stream> WriteJsonAsync<T>(this Task<Stream> async, T value,
    CancellationToken cancel = default) =>
    await (await async).WriteJsonAsync(value, cancel);
        public static async Task<Stream> WriteWhereJsonAsync<T>(this Stream @this, bool where, T value,
            JsonSerializerOptions jso, CancellationToken cancel = default) =>
            where ? await @this.WriteJsonAsync(value, jso, cancel) : @this;
        public static async Task<Stream> WriteWhereJsonAsync<T>(this Stream @this, bool where, T value,
            CancellationToken cancel = default) =>
    where ? await @this.WriteJsonAsync(value, cancel) : @this;
        public static async Task<Stream> WriteWhereJsonAsync<T>(this Task<Stream> async, bool where, T value,
    JsonSerializerOptions jso, CancellationToken cancel = default) =>
    await (await async).WriteWhereJsonAsync(where, value, jso, cancel);
        public static async Task<Stream> WriteWhereJsonAsync<T>(this Task<Stream> async, bool where, T value,
    CancellationToken cancel = default) =>
    await (await async).WriteWhereJsonAsync(where, value, cancel);
        public static async Task<Stream> WriteWhereJsonAsync<T>(this Stream @this, Func<T, bool> where, T value,
    JsonSerializerOptions jso, CancellationToken cancel = default) =>
    await @this.WriteWhereJsonAsync(where(value), value, jso, cancel);
        public static async Task<Stream> WriteWhereJsonAsync<T>(this Stream @this, Func<T, bool> where, T value,
    CancellationToken cancel = default) =>
    await @this.WriteWhereJsonAsync(where(value), value, cancel);
        public static async Task<Stream> WriteWhereJsonAsync<T>(this Task<Stream> async, Func<T, bool> where, T value,
    JsonSerializerOptions jso, CancellationToken cancel = default) =>
    await (await async).WriteWhereJsonAsync(where(value), value, jso, cancel);
        public static async Task<Stream> WriteWhereJsonAsync<T>(this Task<Stream> async, Func<T, bool> where, T value,
    CancellationToken cancel = default) =>
    await (await async).WriteWhereJsonAsync(where(value), value, cancel);
        public static string AsString(this Stream @this, Encoding? encoding = null)
        {
            // Always decodes from the start of a seekable stream. The reader leaves the stream
            // open and positioned at its end.
            if (@this.CanSeek) @this.Seek(0, SeekOrigin.Begin);
            using var rd = new StreamReader(@this, encoding ?? Encoding.UTF8, leaveOpen: true);
            return rd.ReadToEnd();
        }
        public static async Task<string> AsStringAsync(this Stream @this, Encoding? encoding = null)
        {
            if (@this.CanSeek) @this.Seek(0, SeekOrigin.Begin);
            using var rd = new StreamReader(@this, encoding ?? Encoding.UTF8, leaveOpen: true);
            return await rd.ReadToEndAsync();
        }
        public static async Task<Stream> WriteStringAsync(this Stream @this, string? value, Encoding? encoding,
            CancellationToken cancel = default)
        {
            if (value != null)
            {
                // A null value writes nothing. A null encoding means UTF-8, written without a
                // byte-order mark.
                var bytes = value.AsBytes(encoding);
                await @this.WriteAsync(bytes, cancel);
            }
            return @this;
        }
        public static async Task<Stream> WriteStringAsync(this Stream @this, string? value,
            CancellationToken cancel = default) =>
    await @this.WriteStringAsync(value, Encoding.UTF8, cancel);
        public static async Task<Stream> WriteStringAsync(this Task<Stream> async, string? value, Encoding? encoding,
            CancellationToken cancel = default) =>
    await (await async).WriteStringAsync(value, encoding, cancel);
        public static async Task<Stream> WriteStringAsync(this Task<Stream> async, string? value,
            CancellationToken cancel = default) =>
    await (await async).WriteStringAsync(value, cancel);
        public static async Task<Stream> WriteWhereStringAsync(this Stream @this, bool where, string? value,
            Encoding? encoding, CancellationToken cancel = default) =>
            where ? await @this.WriteStringAsync(value, encoding, cancel) : @this;
        public static async Task<Stream> WriteWhereStringAsync(this Task<Stream> async, bool where, string? value,
            Encoding? encoding, CancellationToken cancel = default) =>
            await (await async).WriteWhereStringAsync(where, value, encoding, cancel);
        public static async Task<Stream> WriteWhereStringAsync(this Task<Stream> async, bool where, string? value,
            CancellationToken cancel = default) =>
            await (await async).WriteWhereStringAsync(where, value, Encoding.UTF8, cancel);
        /// <summary>
        /// The predicate receives the value even when it is null.
        /// </summary>
        public static async Task<Stream> WriteWhereStringAsync(this Stream @this, Func<string, bool> where,
            string? value, Encoding? encoding, CancellationToken cancel = default) =>
            await @this.WriteWhereStringAsync(where(value), value, encoding, cancel);
        public static async Task<Stream> WriteWhereStringAsync(this Task<Stream> async, Func<string, bool> where,
            string? value, Encoding? encoding, CancellationToken cancel = default) =>
            await (await async).WriteWhereStringAsync(where(value), value, encoding, cancel);
        //-------------
        public static bool ToBoolean(this string @this, bool defaultValue = false) =>
            @this.Trim().ToNullableBoolean() ?? defaultValue;
        public static bool? ToNullableBoolean(this string? @this, bool? defaultValue = null)
        {
            var str = @this?.Trim();
            return str.AsEquals("true") ? true : str.AsEquals("false") ? false : defaultValue;
        }
        //--------------
        public static byte[]? AsBytes(this string? @this, Encoding? encoding = null) => @this == null
            ? null : (encoding ?? Encoding.UTF8).GetBytes(@this!);
        public static string? ToBase64(this byte[]? @this) => @this?.Func(Convert.ToBase64String);
        public static string? ToBase64(this string? @this) => @this?.AsBytes().ToBase64();
        //-----------------
        public static byte[]? FromBase64(this string? value) => value?.Func(Convert.FromBase64String);
        /// <summary>
        /// The decoded bytes are read as UTF-8.
        /// </summary>
        public static string? FromBase64S(this string? value) => value?.FromBase64().AsString();
        /// <summary>
        /// Объединяет элементы коллекции в одну строку, разделенную символом.
        /// </summary>
        /// <param name="separator">Символ, разделяющий элементы коллекции.</param>
        /// <param name="this">Коллекция элементов, которые нужно объединить.</param>
        /// <returns>Строка, содержащая элементы коллекции, разделенные символом.</returns>
        public static string Join(this IEnumerable<string> @this, char separator) => string.Join(separator, @this);
        /// <summary>
        /// Объединяет элементы коллекции в одну строку, разделенную разделителем.
        /// </summary>
        /// <param name="this">Коллекция строк.</param>
        /// <param name="separator">Разделитель, используемый для объединения строк. По умолчанию null.</param>
        /// <returns>Строка, полученная путем объединения элементов коллекции <paramref name="this"/> с разделителем <paramref name="separator"/>.</returns>
        public static string Join(this IEnumerable<string?> @this, string? separator = null) =>
            string.Join(separator ?? string.Empty, @this);
        /// <summary>
        /// Проверяет, является ли строка пустой, и возвращает null или исходную строку.
        /// </summary>
        /// <param name="this">Строка, которую нужно проверить.</param>
        /// <returns>null, если исходная строка пуста; в противном случае исходная строка.</returns>
        public static string? NullIfEmpty(this string? @this) => string.IsNullOrEmpty(@this) ? null : @this;
        /// <summary>
        /// Проверяет, является ли строка равной null, и возвращает пустую строку, если это так. В противном случае возвращает исходную строку.
        /// </summary>
        /// <param name="this">Строка, которую нужно проверить на null</param>
        /// <returns>Пустая строка, если исходная строка была равна null; в противном случае исходная строка</returns>
        public static string EmptyIfNull(this string? @this) => @this ?? string.Empty;
        //-----------------
        public static string ToFileWrite(this string @this, string path)
        {
            File.WriteAllText(path, @this);
            return @this;
        }
        public static bool IsNullOrWhiteSpace(this string? @this) => string.IsNullOrWhiteSpace(@this);
        /// <summary>
        /// Returns false when either side is null, including when both are null. The comparison is
        /// invariant-culture and case-insensitive.
        /// </summary>
        public static bool AsEquals(this string? @this, string? value = null)
        {
            if (@this == null || value == null) return false;
            return @this.Equals(value, StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// Keeps only characters listed in pattern, while ClearOf removes them instead. For
        /// example, "a1-b2".ClearWithOut("-0123456789") gives "1-2".
        /// </summary>
        public static string? ClearWithOut(this string? @this, string pattern) =>
        @this == null ? null : new(@this.Where(pattern.Contains).ToArray());

        public static string? ClearOf(this string? @this, string pattern) => @this.WhereNot(pattern.Contains).AsString();

        public static string? FirstChar(this string? @this) => @this == null ? null : new(@this.Take(1).ToArray());
        /// <summary>
        /// An empty string is returned as is, because only strings with a first character are
        /// changed.
        /// </summary>
        public static string? ToLowerFirstChar(this string? @this) =>
    @this?.FuncWhere(v => v.Length > 0, v => char.ToLower(v[0]) + v[1..]);
        public static string? ToUpperFirstChar(this string? @this) =>
    @this?.FuncWhere(v => v.Length > 0, v => char.ToUpper(v[0]) + v[1..]);
        public static string AppendWhere(this string @this, bool flag, object? value) =>
        flag ? @this + value : @this;
        public static string Prepend(this string @this, string value) => value + @this;
        public static string Append(this string @this, string value) => @this + value;
        public static string? RetIfNull(this string? @this, string? defaultValue) => @this ?? defaultValue;
        public static async Task<string?> RetIfNull(this Task<string?> @async, string? defaultValue) =>
             (await @async).RetIfNull(defaultValue);
        public static string? RetIfNullOrWhiteSpace(this string? @this, string? defaultValue) =>
            string.IsNullOrWhiteSpace(@this) ? defaultValue : @this;
        public static async Task<string?> RetIfNullOrWhiteSpace(this Task<string?> @async, string? defaultValue) =>
             (await @async).RetIfNullOrWhiteSpace(defaultValue);
        //---------------------
        public static DateTime ToDateTime(this string @this, string? mask = null, DateTime? defaultValue = null) =>
            mask == null
                ? DateTime.TryParse(@this, out var dt) ? dt : defaultValue ?? DateTime.MinValue
                : DateTime.TryParseExact(@this, mask, CultureInfo.InvariantCulture, DateTimeStyles.None,
                    out var tdt)
                    ? tdt
                    : defaultValue ?? DateTime.MinValue;
        public static DateTime? ToNullableDateTime(this string @this, string? mask = null, DateTime? defaultValue = null) =>
            @this.IsNullOrWhiteSpace() ? defaultValue :
            mask == null
                ? DateTime.TryParse(@this, out var dt) ? dt : defaultValue
                : DateTime.TryParseExact(@this, mask, CultureInfo.InvariantCulture, DateTimeStyles.None,
                    out var tdt)
                    ? tdt
                    : defaultValue;
        //-------------
        public static TimeSpan ToTimeSpan(this string @this, string? mask = null, TimeSpan? defaultValue = null) =>
            mask == null
                ? TimeSpan.TryParse(@this, out var dt) ? dt : defaultValue ?? TimeSpan.MinValue
                : TimeSpan.TryParseExact(@this, mask, CultureInfo.InvariantCulture, TimeSpanStyles.None,
                    out var tdt)
                    ? tdt
                    : defaultValue ?? TimeSpan.MinValue;
        public static TimeSpan? ToNullableTimeSpan(this string @this, string? mask = null, TimeSpan? defaultValue = null) =>
            @this.IsNullOrWhiteSpace() ? defaultValue :
            mask == null
                ? TimeSpan.TryParse(@this, out var dt) ? dt : defaultValue
                : TimeSpan.TryParseExact(@this, mask, CultureInfo.InvariantCulture, TimeSpanStyles.None,
                    out var tdt)
                    ? tdt
                    : defaultValue;
        //--------------
        public static double ToDouble(this string? @this, double defaultValue = 0)
        {
            if (@this == null) return defaultValue;
            // Keeps only digits, '-', '.' and ','. Both '.' and ',' become the current culture's
            // decimal separator, so either works as the decimal mark: "1,5 kg" gives 1.5. A string
            // with both, such as "1,234.5", ends up with two separators, fails to parse and gives
            // the default.
            var text = @this.ClearWithOut("-0123456789.,")?
                .Replace(',', CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0])
                .Replace('.', CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]);
            if (text == string.Empty) return defaultValue;
            // Any value with absolute size below 1e-10, including zero, is replaced by the
            // default, so "0" and unparsable text give the same result.
            return double.TryParse(text, CultureInfo.CurrentCulture, out var number) ?
                Math.Abs(number) < 1e-10 ? defaultValue : number : defaultValue;
        }
        public static double? ToNullableDouble(this string? @this, double? defaultValue = null)
        {
            if (@this == null) return defaultValue;
            var text = @this.ClearWithOut("-0123456789.,")?.
                Replace(',', CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0])
                .Replace('.', CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]);
            if (text == string.Empty) return defaultValue;
            return double.TryParse(text, CultureInfo.CurrentCulture, out var number) ?
                Math.Abs(number) < 1e-10 ? defaultValue : number : defaultValue;
        }
        public static Guid ToGuid(this string @this, Guid? defaultValue = null) =>
            Guid.TryParse(@this, out var gui) ? gui : defaultValue ?? Guid.Empty;
        public static Guid? ToNullableGuid(this string? @this, Guid? defaultValue = null) =>
            @this.IsNullOrWhiteSpace() ? defaultValue :
            Guid.TryParse(@this, out var gui) ? gui == Guid.Empty ? defaultValue : gui : defaultValue;
        //-----------
        /// <summary>
        /// Генерирует MD5-хэш для указанной строки и возвращает его в виде GUID.
        /// </summary>
        /// <param name="value">Строка, для которой нужно сгенерировать MD5-хэш.</param>
        /// <returns>GUID, представляющий MD5-хэш указанной строки.</returns>
        public static Guid Md5(this string value) =>
        value.AsBytes().Func(MD5.Create().ComputeHash).Select((v) => $"{v:x2}")
                .Join().Func(Guid.Parse);
        /// <summary>
        /// Вычисляет хэш для указанного значения с использованием алгоритма Rfc2898.
        /// </summary>
        /// <param name="hash">Значение, для которого нужно вычислить хэш.</param>
        /// <returns>Массив байтов, представляющий хэш указанного значения.</returns>
        /// <exception cref="System.ArgumentNullException">Генерируется, если значение hash равно null.</exception>
        public static byte[] HashRfc2898(this string? hash)
        {
            // Uses a random 16-byte salt, 600000 SHA-256 iterations and a 32-byte key. The result
            // is 49 bytes: [version 1][salt 16][key 32]. The leading version byte selects the
            // parameters in VerifyHashRfc2898, so both methods must change together. A null input
            // throws the ArgumentNullException passed in.
            hash.ThrowIfNull(new System.ArgumentNullException(nameof(hash)));
            using var hashAlgorithm =
            new Rfc2898DeriveBytes(hash, 16, 600000, HashAlgorithmName.SHA256);
            var salt = hashAlgorithm.Salt;
            var hashed = hashAlgorithm.GetBytes(32);
            var final = new byte[1 + 16 + 32];
            final[0] = 1;
            Buffer.BlockCopy(salt, 0, final, 0 + 1, 16);
            Buffer.BlockCopy(hashed, 0, final, 16 + 1, 32);
            return final;
        }
        /// <summary>
        /// Проверяет, совпадает ли хеш с исходными данными.
        /// </summary>
        /// <param name="src">Массив байтов, представляющий хеш.</param>
        /// <param name="password">Строка, содержащая пароль.</param>
        /// <returns>Возвращает true, если хеш соответствует исходным данным, в противном случае - false.</returns>
        /// <exception cref="ArgumentNullException">Выбрасывается, если значение password равно null.</exception>
        public static bool VerifyHashRfc2898(this byte[]? src, string password)
        {
            // Only 49-byte buffers with version 0 or 1 are checked; anything else returns false
            // instead of throwing. This check comes before the password check, so an invalid
            // buffer with a null password returns false.
            if (src is not { Length: 49 } || src[0] > 1)
                return false;

            if (password == null)
                throw new ArgumentNullException(nameof(password));

            var salt = new byte[16];
            Buffer.BlockCopy(src, 0 + 1, salt, 0, 16);

            var hash = new byte[32];
            Buffer.BlockCopy(src, 16 + 1, hash, 0, 32);

            // Version 0 means SHA-1 with 1000 iterations, version 1 means SHA-256 with 600000.
            // Changing either set makes stored hashes fail to verify.
            using var hashAlgorithm = src[0] == 0
                ? new Rfc2898DeriveBytes(password, salt, 1000, HashAlgorithmName.SHA1)
                : new Rfc2898DeriveBytes(password, salt, 600000, HashAlgorithmName.SHA256);

            var derived = hashAlgorithm.GetBytes(32);

            return hash.AsSpan().SequenceEqual(derived);
        }
        /// <summary>
        /// Вычисляет Rfc2898 хеш для заданной строки.
        /// </summary>
        /// <param name="hash">Строка, для которой необходимо вычислить хеш.</param>
        /// <returns>Guid, представляющий хеш строки.</returns>
        /// <exception cref="System.ArgumentNullException">Если строка hash равна null.</exception>
        public static Guid HashRfc2898Guid(this string? hash)
        {
            hash.ThrowIfNull(new System.ArgumentNullException(nameof(hash)));
            // An 8-byte random salt followed by 8 derived bytes fills the 16 Guid bytes. The
            // Guid(byte[]) constructor and ToByteArray are inverses, so verification reads the
            // salt back in the same order. The iteration count and algorithm must match both
            // verify overloads.
            using var hashAlgorithm = new Rfc2898DeriveBytes(hash, 8, 32765, HashAlgorithmName.SHA1);
            var salt = hashAlgorithm.Salt;
            var hashed = hashAlgorithm.GetBytes(8);
            var final = new byte[16];
            Buffer.BlockCopy(salt, 0, final, 0, 8);
            Buffer.BlockCopy(hashed, 0, final, 8, 8);
            return new(final);
        }
        /// <summary>
        /// Проверяет, содержит ли гуид хеш указанного пароля.
        /// </summary>
        /// <param name="hash">Гуид с хешем.</param>
        /// <param name="password">Оригинальное значение.</param>
        /// <returns>True, если гуид содержит хеширование оригинала, в противном случае - false.</returns>
        public static bool VerifyHashRfc2898Guid(this Guid hash, string? password)
        {
            var finalHash = hash.ToByteArray();
            if (password == null)
                throw new ArgumentNullException(nameof(password));
            var salt = new byte[8];
            var hashV = new byte[8];
            Buffer.BlockCopy(finalHash, 0, salt, 0, 8);
            Buffer.BlockCopy(finalHash, 8, hashV, 0, 8);
            using var hashAlgorithm = new Rfc2898DeriveBytes(password, salt, 32765, HashAlgorithmName.SHA1);
            var derived = hashAlgorithm.GetBytes(8);
            return hashV.AsSpan().SequenceEqual(derived);
        }
        public static bool VerifyHashRfc2898Guid(this Guid? hash, string? password)
        {
            // A null Guid returns false before the password is checked, so a null password does
            // not throw here.
            if (!hash.HasValue) return false;
            var finalHash = hash.Value.ToByteArray();
            if (password == null)
                throw new ArgumentNullException(nameof(password));
            var salt = new byte[8];
            var hashV = new byte[8];
            Buffer.BlockCopy(finalHash, 0, salt, 0, 8);
            Buffer.BlockCopy(finalHash, 8, hashV, 0, 8);
            using var hashAlgorithm = new Rfc2898DeriveBytes(password, salt, 32765, HashAlgorithmName.SHA1);
            var derived = hashAlgorithm.GetBytes(8);
            return hashV.AsSpan().SequenceEqual(derived);
        }

        //-------------

        /// <summary>
        /// Проверяет, совпадает ли хеш с исходным паролем.
        /// </summary>
        /// <param name="src">Строка, представляющая хеш.</param>
        /// <param name="password">Пароль, который нужно проверить.</param>
        /// <returns>Возвращает true, если хеш соответствует исходному паролю, в противном случае - false.</returns>
        /// <exception cref="ArgumentNullException">Выбрасывается, если пароль равен null.</exception>
        public static bool VerifyHashRfc2898(this string? src, string password) =>
        src.FromBase64().VerifyHashRfc2898(password);
        //--------------
        /// <summary>
        /// Преобразует строку в число типа int. Если строка не может быть преобразована, возвращает указанное значение по умолчанию.
        /// </summary>
        /// <param name="this">Строка, которую нужно преобразовать.</param>
        /// <param name="defaultValue">Значение по умолчанию для возврата, если строка не может быть преобразована. По умолчанию 0.</param>
        /// <returns>Число типа int, полученное путем преобразования строки.</returns>
        public static int ToInt(this string @this, int defaultValue = 0)
        {
            if (@this == null) return defaultValue;
            // Keeps only digits and '-', so "1.5" gives 15 and "12,000" gives 12000. A '-' that is
            // not leading, or a value outside the int range, gives the default.
            var text = @this.ClearWithOut("-0123456789");
            if (text == string.Empty) return defaultValue;
            return int.TryParse(text, CultureInfo.CurrentCulture, out var number)
                ? number
                : defaultValue;
        }
        public static int? ToNullableInt(this string @this, int? defaultValue = null)
        {
            if (@this == null) return defaultValue;
            var text = @this.ClearWithOut("-0123456789");
            if (text == string.Empty) return defaultValue;
            return int.TryParse(text, CultureInfo.CurrentCulture, out var number)
                ? number
                : defaultValue;
        }
        /// <summary>
        /// Throws on any text that is not a plain integer.
        /// </summary>
        public static int ToThrowInt(this string @this) => int.Parse(@this);
        /// <summary>
        /// Конвертирует строку, содержащую данные в формате JSON, в объект указанного типа.
        /// </summary>
        /// <typeparam name="T">Тип объекта, в который нужно конвертировать строку.</typeparam>
        /// <param name="this">Строка, содержащая данные в формате JSON.</param>
        /// <param name="options">Опции настройки сериализации.</param>
        /// <returns>Объект указанного типа, созданный из строки JSON.</returns>
        public static T? FromJson<T>(this string @this, JsonSerializerOptions? options = null) =>
        !string.IsNullOrWhiteSpace(@this) ? JsonSerializer.Deserialize<T>(@this,options ?? DeserializeOptions) : default;
        public static async Task<T?> FromJson<T>(this Task<string?> @async, JsonSerializerOptions? options = null) => (await @async).FromJson<T>(options);
        public static object? FromJson(this string @this, Type type, JsonSerializerOptions? options = null) =>
        string.IsNullOrWhiteSpace(@this) ? null : JsonSerializer.Deserialize(@this, type, options ?? DeserializeOptions);
        public static JsonElement? FromJson(this string @this, JsonSerializerOptions? options = null) =>
    !string.IsNullOrWhiteSpace(@this) ? (JsonElement?)JsonSerializer.Deserialize(@this, typeof(JsonElement), options ?? DeserializeOptions) : null;
        public static async Task<JsonElement?> FromJson(this Task<string?> @async, JsonSerializerOptions? options = null) => (await @async).FromJson(options);
        /// <summary>
        /// The stream overloads do not check for empty input, so an empty stream throws
        /// JsonException.
        /// </summary>
        public static JsonElement? FromJson(this Stream @this, JsonSerializerOptions? options = null) =>
    (JsonElement?)JsonSerializer.Deserialize(@this, typeof(JsonElement), options ?? DeserializeOptions);
        public static T? FromJson<T>(this Stream @this, JsonSerializerOptions? options = null) =>
        JsonSerializer.Deserialize<T>(@this, options ?? DeserializeOptions);
        public static async Task<T?> FromJson<T>(this Task<Stream> async, JsonSerializerOptions? options = null) => (await async).FromJson<T>(options);
        public static async Task<object?> FromJson(this Task<string?> @async, Type type, JsonSerializerOptions? options = null) => (await @async).FromJson(type, options);
        /// <summary>
        /// Null gives null. The relaxed encoder leaves characters such as '&lt;', '&gt;' and
        /// non-ASCII text unescaped.
        /// </summary>
        public static string? ToJson<T>(this T @this, JsonSerializerOptions? options = null) =>
        @this == null ? null : JsonSerializer.Serialize(@this, options ?? SerializeOptions);
        /// <summary>
        /// Преобразует объект в формат JSON и возвращает его в виде строки.
        /// </summary>
        /// <typeparam name="T">Тип объекта, который нужно преобразовать в JSON.</typeparam>
        /// <param name="this">Объект, который нужно преобразовать в JSON.</param>
        /// <param name="format">Указывает, нужно ли форматировать вывод JSON.</param>
        /// <returns>JSON-представление объекта в виде строки.</returns>
        public static string? ToJson<T>(this T @this, bool format) => ToJson(@this, new JsonSerializerOptions() { WriteIndented = format, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });

        //--------------------------
        /// <summary>
        /// Удаляет указанную подстроку из текущей строки.
        /// </summary>
        /// <param name="this">Текущая строка.</param>
        /// <param name="value">Подстрока для удаления.</param>
        /// <returns>Новая строка, с удаленными вхождениями указанной подстроки.</returns>
        public static string Remove(this string @this, string value) => @this.Replace(value, string.Empty);
        /// <summary>
        /// Удаляет указанные подстроки из текущей строки.
        /// </summary>
        /// <param name="this">Текущая строка.</param>
        /// <param name="values">Подстроки для удаления.</param>
        /// <returns>Новая строка, с удаленными вхождениями указанных подстрок.</returns>
        public static string Remove(this string @this, params string[] values) => values.Aggregate(@this, (current, value) => current.Remove(value));
        /// <summary>
        /// Удаляет начало текущей строки, если оно совпадает с указанным значением.
        /// </summary>
        /// <param name="this">Текущая строка.</param>
        /// <param name="value">Значение, которое нужно удалить из начала строки.</param>
        /// <returns>Новая строка, в которой удалено начало, совпадающее с указанным значением.</returns>
        public static string RemoveStart(this string @this, string value)
        {
            // An exact ordinal comparison that removes one occurrence at most. An empty value
            // leaves the string unchanged.
            var valueLength = value.Length;
            var length = @this.Length;
            if (length < valueLength) return @this;
            var val = @this[..valueLength];
            return val == value ? @this[valueLength..] : @this;
        }
        /// <summary>
        /// Удаляет начало текущей строки, если оно совпадает с указанными значениями.
        /// </summary>
        /// <param name="this">Текущая строка.</param>
        /// <param name="values">Значения, которые нужно удалить из начала строки.</param>
        /// <returns>Новая строка, в которой удалено начало, совпадающее с указанными значениями.</returns>
        public static string RemoveStart(this string @this, params string[] values) => values.Aggregate(@this, (current, value) => current.RemoveStart(value));
        /// <summary>
        /// Удаляет конец текущей строки, если он совпадает с указанным значением.
        /// </summary>
        /// <param name="this">Текущая строка.</param>
        /// <param name="value">Значение, которое нужно удалить из конца строки.</param>
        /// <returns>Новая строка, в которой удален конец, совпадающий с указанным значением.</returns>
        public static string RemoveEnd(this string @this, string value)
        {
            var valueLength = value.Length;
            var length = @this.Length;
            if (length < valueLength) return @this;
            length -= valueLength;
            var val = @this[length..];
            return val == value ? @this[..length] : @this;
        }
        /// <summary>
        /// Удаляет конец текущей строки, если он совпадает с указанными значениями.
        /// </summary>
        /// <param name="this">Текущая строка.</param>
        /// <param name="values">Значения, которые нужно удалить из конца строки.</param>
        /// <returns>Новая строка, в которой удален конец, совпадающий с указанными значениями.</returns>
        public static string RemoveEnd(this string @this, params string[] values) => values.Aggregate(@this, (current, value) => current.RemoveEnd(value));
        /// <summary>
        /// Удаляет начало и конец текущей строки, если они совпадают с указанными значениями.
        /// </summary>
        /// <param name="this">Текущая строка.</param>
        /// <param name="start">Значение, которое нужно удалить из начала строки.</param>
        /// <param name="end">Значение, которое нужно удалить из конца строки.</param>
        /// <returns>Новая строка, в которой удалены начало и конец, совпадающие с указанными значениями.</returns>
        public static string Trim(this string @this, string start, string end) => @this.RemoveStart(start).RemoveEnd(end);
        /// <summary>
        /// Проверяет, является ли текущая строка пустой, и выбрасывает исключение с заданным сообщением, если так. В противном случае возвращает текущую строку.
        /// </summary>
        /// <param name="this">Текущая строка, которую нужно проверить.</param>
        /// <param name="error">Сообщение об ошибке, которое будет выброшено при исключении.</param>
        /// <returns>Текущая строка, если она не является пустой. В противном случае выбрасывается исключение.</returns>
        public static string ThrowIfEmpty(this string @this, string error) => @this != string.Empty ? @this : throw new Exception(error);
        /// <summary>
        /// Проверяет, является ли строка пустой или содержит только пробелы, и выбрасывает исключение, если так.
        /// </summary>
        /// <param name="this">Строка, которую нужно проверить.</param>
        /// <param name="error">Сообщение об ошибке, которое будет выброшено при обнаружении пустой строки.</param>
        /// <returns>Исходная строка, если она не является пустой или содержит только пробелы.</returns>
        public static string ThrowIfNullOrEmpty(this string @this, string error) => !string.IsNullOrWhiteSpace(@this) ? @this : throw new Exception(error);
        //-----------------
        /// <summary>
        /// Добавляет указанную строку к текущей строковой последовательности указанное количество раз.
        /// </summary>
        /// <param name="this">Текущая строковая последовательность.</param>
        /// <param name="repeat">Количество повторений.</param>
        /// <param name="value">Строка для добавления.</param>
        /// <returns>Строковая последовательность с добавленными повторениями строки.</returns>
        public static StringBuilder AppendRepeat(this StringBuilder @this, int repeat, string value)
        {
            // A repeat count of zero or less appends nothing.
            for (var i = 0; i < repeat; i++)
            {
                @this.Append(value);
            }
            return @this;
        }
        //-------
        public static StringBuilder ToFileWrite(this StringBuilder @this, string path)
        {
            File.WriteAllText(path, @this.ToString());
            return @this;
        }
        //--------
        /// <summary>
        /// Добавляет табуляцию и указанное количество пробелов в начало строки.
        /// </summary>
        /// <param name="this">Строка, к которой добавляются табуляция и пробелы.</param>
        /// <param name="tabCount">Количество пробелов, которые должны быть добавлены. По умолчанию - 0.</param>
        /// <param name="value">Значение, которое будет добавлено после табуляции и пробелов. По умолчанию - null.</param>
        /// <returns>Измененная строка с добавленными табуляцией и пробелами.</returns>
        public static StringBuilder AppendTab(this StringBuilder @this, int tabCount = 0, string? value = null) => @this.AppendRepeat(tabCount, "    ").Append(value);
        /// <summary>
        /// Добавляет табуляцию и указанное количество символов пробела перед новой строкой в конце строки.
        /// </summary>
        /// <param name="this">Объект StringBuilder.</param>
        /// <param name="tabCount">Количество символов пробела для добавления. По умолчанию равно 0.</param>
        /// <param name="value">Значение для добавления перед новой строкой. По умолчанию равно null.</param>
        /// <returns>Объект StringBuilder с добавленной табуляцией и указанным количеством символов пробела перед новой строкой.</returns>
        public static StringBuilder AppendTabLine(this StringBuilder @this, int tabCount = 0, string? value = null) => @this.AppendRepeat(tabCount, "    ").AppendLine(value);
        /// <summary>
        /// Добавляет значение <paramref name="value"/> к строковому построителю <paramref name="this"/>, если значение <paramref name="where"/> равно true.
        /// </summary>
        /// <param name="this">Строковый построитель, к которому нужно добавить значение.</param>
        /// <param name="where">Условие, если true, то значение добавляется; если false, то ничего не происходит.</param>
        /// <param name="value">Значение, которое нужно добавить к строковому построителю.</param>
        /// <returns>Измененный строковый построитель.</returns>
        public static StringBuilder AppendWhere(this StringBuilder @this, bool where, string value) =>
        where ? @this.Append(value) : @this;
        //--------
        /// <summary>
        /// Преобразует переданный объект к указанному типу.
        /// </summary>
        /// <typeparam name="T">Тип, к которому нужно преобразовать объект.</typeparam>
        /// <param name="this">Объект, который нужно преобразовать.</param>
        /// <param name="force">Указывает, нужно ли принудительно преобразовать объект, даже если его тип не полностью совпадает с указанным типом.</param>
        /// <returns>Преобразованный объект или значение по умолчанию (null), если преобразование невозможно.</returns>
        public static T? AsType<T>(this object? @this, bool force = false) =>
        @this switch
        {
            null => default,
            T rez => rez,
            Enum en when typeof(T) == typeof(int) => (T?)(object?)Convert.ToInt32(en),
            Enum ein when typeof(T) == typeof(string) => (T?)(object?)ein.ToString(),
            _ => !typeof(T).IsInterface && force ? Activator.CreateInstance<T>().CopyPropertyValuesFrom(@this) : default
        };
        public static async Task<T?> AsType<T>(this Task<object?> async, bool force = false) => (await async).AsType<T>(force);
        /// <summary>
        /// Создает экземпляр указанного типа и устанавливает для каждого параметра соответствующее значение, используя указанную функцию.
        /// </summary>
        /// <typeparam name="TR">Тип создаваемого экземпляра.</typeparam>
        /// <param name="this">Объект, для которого нужно создать экземпляр.</param>
        /// <param name="func">Функция, возвращающая параметры для конструктора создаваемого экземпляра.</param>
        /// <returns>Новый экземпляр указанного типа, созданный с использованием заданных параметров.</returns>
        public static TR? Instance<TR>(this object @this, Func<object, IEnumerable<object>> func) where TR : class =>
            Activator.CreateInstance(typeof(TR), func(@this).ToArray()) as TR;
        /// <summary>
        /// Создает экземпляр заданного типа <see cref="TR"/> с использованием указанных параметров.
        /// </summary>
        /// <typeparam name="TR">Тип создаваемого объекта.</typeparam>
        /// <param name="this">Объект, который будет использоваться в создании экземпляра.</param>
        /// <param name="param">Параметры, которые будут переданы в конструктор создаваемого объекта.</param>
        /// <returns>Созданный объект или null, если создание невозможно.</returns>
        public static TR? Instance<TR>(this object @this, params object?[] @param) where TR : class =>
            Activator.CreateInstance(typeof(TR), [@this, .. @param]) as TR;
        //------

        /// <summary>
        /// Получает строку, соответствующую заданным параметрам из списка ресурсов.
        /// </summary>
        /// <param name="this">Тип, для которого будет получена строка.</param>
        /// <param name="where">Делегат, указывающий, какой ресурс соответствует заданным параметрам.</param>
        /// <returns>Строка, соответствующая заданным параметрам.</returns>
        public static string? GetResourceAsString(this Type @this, Func<string, bool> @where) =>
        @this.Assembly.GetResource(@where).AsString();
        public static string? GetResourceAsStringEndsWith(this Type @this, string @where) =>
        @this.GetResourceAsString(v=>v.EndsWith(@where));
        //---------------

        private static readonly JsonSerializerOptions SerializeOptions =
        new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        /// <summary>
        /// Shared by every deserializing overload when no options are given. JSON property names
        /// match case-insensitively.
        /// </summary>
        private static readonly JsonSerializerOptions DeserializeOptions =
        new() { PropertyNameCaseInsensitive = true };
    }
}
