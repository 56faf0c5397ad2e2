/*
 * Builds the tree of result classes for one SQL method from its result comments and decides
 * whether the generated method returns nothing, one value or an object. Work picks or creates the
 * root, Recursive gives Property items to the Return that follows them, and WorkChild hangs each
 * nested Return under its parent by its dotted name. Items shrinks as each step consumes it.
 */
using Zenvevel.Extensions;

namespace Zenvevel.Postgres;

public class ResultParser
{
    public string Name { get; } = null;
    public string NameGen { get; internal set; }

    public ResultParser(ResultParserItem[] items, string name)
    {
        IsVoid = items.Length == 0;
        IsScalar = items is [{ Action: ResultAction.Return, Name: null }];
        Items = items;
        NameGen = name;
        Work();
    }

    public ResultParserItem Result { get; internal set; }

    private void Work()
    {
        if (IsScalar)
        {
            Result = Items.First();
        }
        else if (Items.NotAny())
        {
            IsVoid = true;
        }
        else
        {
            // Property items that come before the first other item are set aside, because they
            // belong to the root rather than to a nested Return.
            var first = Items.TakeWhile(v => v.Action == ResultAction.Property)
                .DynamicForEach(v => v.NameGen = null)
                .ToArray();
            Items = Items.Skip(first.Length).ToArray();
            var root = Items.FirstOrDefault(v => v.Action == ResultAction.Return && v.Name == "@result");
            if (root == null)
            {
                /* если @result не задан, то вывод будет виртуальным (без вложенных результатов — объект из свойств) */
                Result = new()
                {
                    Type = NameGen + "_Result",
                    Name = "@result",
                    NameGen = NameGen,
                    Action = ResultAction.Return,
                    IsObject = true,
                    IsVirtual = true
                };
                Items = [.. first, .. Items];
                Recursive(Result);
                // With no Return children, the object is read whole with GetFirst. With them, it
                // is built in code and filled child by child.
                Result.IsVirtual = Result.Props.Any(v => v.Action == ResultAction.Return);
            }
            /* если @result без имени и тип не object, то сразу результат */
            else if (root is { IsObject: false })
            {
                Result = root;
                Result.NameGen = null;
                IsScalar = true;
                Items = Items.Skip(1).ToArray();
            }
            /* если @result есть, то начнется рекурсия для массивов и объектов */
            else if (root.Name == "@result")
            {
                Result = root;
                // The item constructor set Type to NameGen for object Returns, so this makes it
                // `{NameGen}_Result`, the same class name that ResultParserItem.Print writes.
                Result.Type += "_Result";
                Items = Items.Where(v => v != root).ToArray();
                Result.Props.AddRange(first);
                Recursive(Result);
            }
            else
            {
                Helpers.Throw<string>("при генерации результата что-то пошло не так");
            }
        }
    }

    public class ResultClassItem
    {
    }


    private void Recursive(ResultParserItem parent)
    {
        var props = new List<ResultParserItem>();
        var children = new List<ResultParserItem>();
        foreach (var item in Items)
        {
            if (item.Action == ResultAction.Return)
            {
                item.Props.AddRange(props);
                props.Clear();
                children.Add(item);
            }
            else if (item.Action == ResultAction.Property)
            {
                item.NameGen = null;
                props.Add(item);
            }
        }
        parent.Props.AddRange(props);

        if (parent.IsArray || !parent.IsObject)
        {
            children.Any().ThrowIfTrue("ошибка количества результатов для " + parent.Name);
        }
        else
        {
            Items = [];
            // Children are sorted by path depth, so `@result.orders` is attached before
            // `@result.orders.lines` looks it up.
            children.Select(item => new
                {
                    names = item.Name.EmptyIfNull().Split('.').Skip(1).ToArray(),
                    item
                })
                .OrderBy(v => v.names.Length)
                .ForEach(v =>
                {
                    v.item.Path = string.Join('.', v.names).Prepend(".");
                    WorkChild(parent, v.item, v.names);
                });
        }
    }

    internal static void WorkChild(ResultParserItem parent, ResultParserItem child, string[] names)
    {
        if (names.Length == 0)
        {
            return;
        }

        if (names.Length == 1)
        {
            child.Name = names[0];
            if (child.IsObject)
            {
                child.Type = parent.NameGen + "_" + names[0] + "_Result";
            }

            child.NameGen = parent.NameGen + "_" + names[0];
            parent.Props.Add(child);
        }
        else
        {
            var next = parent.Props.Where(v => v.Name == names[0]).FirstOrDefault();
            (next == null).ThrowIfTrue("не верный путь результата " + child.Name);
            WorkChild(next, child, names.Skip(1).ToArray());
        }
    }

    public bool IsVoid { get; set; }
    public bool IsScalar { get; set; }
    public ResultParserItem[] Items { get; set; }

    internal void Print(System.Text.StringBuilder sb)
    {
        if (IsVoid || IsScalar) return;
        Result.Print(sb);
    }
}
