/*
 * Turns parameter placeholders found in a SQL file into the source text of a `{name}_Model` class,
 * with one nullable auto-property per parameter, appended to a shared StringBuilder.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Zenvevel.Postgres;

public class ModelParser(ModelParserItem[] props, string name)
{
    internal void Print(StringBuilder sb)
    {
        sb.AppendLine();
        sb.AppendLine($"public class {name}_Model");
        sb.AppendLine("{");
        foreach (var item in props)
        {
            item.Print(sb);
        }
        sb.AppendLine("}");
    }
}

public class ModelParserItem
{
    public ModelParserItem(Match match)
    {
        Name = match.Groups[1].Value;
        // First throws when no SqlPostgresType has both this key and this array flag;
        // `:Ids::int4[]` needs key `int4` with IsArray true.
        Type = SqlPostgresType.SqlEnum
            .First(type => type.SqlKey == match.Groups[2].Value &&
                           type.IsArray == !string.IsNullOrWhiteSpace(match.Groups[3].Value));
    }

    public string Name { get; init; }
    public SqlPostgresType Type { get; init; }

    internal void Print(StringBuilder sb)
    {
        var array = Type.IsArray ? "[]" : string.Empty;
        sb.AppendLine($"    public {Type.SharpKey}?{array} {Name} {{ get; set; }}");
    }
}
