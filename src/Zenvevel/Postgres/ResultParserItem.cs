/*
 * Holds one parsed result comment and prints the nested C# result classes built from a tree of
 * these items.
 */
using System.Text;
using System.Text.RegularExpressions;
using Zenvevel.Extensions;

namespace Zenvevel.Postgres;

public class ResultParserItem
{
    public List<ResultParserItem> Props { get; internal set; } = [];
    public bool IsArray { get; }
    public bool IsObject { get; init; }

    public ResultParserItem(Match match, string nameGen)
    {
        Action = match.Groups[1].Value.AsEnum<ResultAction>();
        Type = match.Groups[2].Value.TrimEnd('?');
        IsArray = Type.EndsWith("[]");
        if (IsArray) Type = Type.RemoveEnd("[]");
        IsObject = Type == "object";
        Name = match.Groups[4].Value.NullIfEmpty();
        NameGen = nameGen;
        Type = Action switch
        {
            ResultAction.Property => Type,
            ResultAction.Return when !IsObject => Type,
            _ => NameGen ?? "",
        };
    }

    public ResultParserItem()
    {
    }

    public ResultAction Action { get; set; }
    public string Type { get; set; }
    public string Name { get; internal set; }
    public string NameGen { get; internal set; }
    public bool IsVirtual { get; set; }
    public string Path { get; set; }

    /// <summary>
    /// Child Return classes are written first, depth first, then this item's `{NameGen}_Result`
    /// class with one nullable property per prop.
    /// </summary>
    public void Print(StringBuilder sb)
    {
        foreach (var item in Props.Where(item => item.Action == ResultAction.Return))
        {
            item.Print(sb);
        }

        sb.AppendLine();
        sb.AppendLine($"public class {NameGen}_Result");
        sb.AppendLine("{");
        foreach (var item in Props)
        {
            var array = item.IsArray ? "[]" : string.Empty;
            sb.AppendLine($"    public {item.Type}{array}? {item.Name} {{ get; set; }}");
        }

        sb.AppendLine("}");
    }
}
