/*
 * Generates a C# repository project from a directory tree of SQL files laid out as
 * base/schema/table/method. BaseGenerator, SchemaGenerator and TableGenerator mirror those levels
 * and pass names down, so each method gets a schema_table_method prefix for its generated classes.
 * MethodGenerator reads one SQL file, and RepoClassPrinter parses its parameter placeholders and
 * result comments, then prints a `run` extension method plus model and result classes. Output
 * directories are deleted and recreated before they are filled.
 */
using System.Text;
using Zenvevel.Extensions;

namespace Zenvevel.Postgres;

public class RepoGenerator(string sqlDirectory, string repoDirectory)
{
    public async Task Build()
        => await sqlDirectory.DirectoryCreate()
            .GetDirectories()
            .SelectInstance<BaseGenerator>()
            .ForEach(v => v.Print(repoDirectory))
            .Func(_ => Task.CompletedTask);

    public class RepoClassPrinter(string name, string sql)
    {
        public const string RegexForResult = @"\/\*([^ ]+)[ ]+([^ ]+)([ ]+([^ ]+))?\*\/";
        /// <summary>
        /// Matches placeholders such as `:UserId::int4[]`: group 1 is the parameter name, group 2
        /// the Postgres type, and group 3 the optional array marker.
        /// </summary>
        public const string RegexForModel = @":([A-Z][A-z0-9]+)::([a-z]+[248]?(?:[ ]precision)?)(\[\])?";

        public ModelParser Model { get; set; }
        public ResultParser Result { get; set; }

        public RepoClassPrinter Parse()
        {
            // Repeated placeholders collapse into their first occurrence, but a name whose
            // occurrences map to different SharpKey values throws.
            Model = sql.RegexMatches(RegexForModel)
                .SelectInstance<ModelParserItem>()
                .GroupBy(v => v.Name)
                .DynamicForEach(v =>
                {
                    if (v.DistinctBy(x => x.Type.SharpKey).Count() > 1)
                        throw new Exception($"ERROR: multiply arguments " + v.Key);
                })
                .Select(v => v.First())
                .ToArray()
                .Instance<ModelParser>(name);

            // Each result comment becomes a ResultParserItem with name as its NameGen, and
            // ResultParser chooses void, scalar or object output.
            Result = sql.RegexMatches(RegexForResult)
                .SelectInstance<ResultParserItem>(v => v.Append(name))
                .ToArray()
                .Instance<ResultParser>(name);

            return this;
        }

        /// <summary>
        /// Every generated method is named `run` and differs only by its `{name}_Model` parameter,
        /// so overloads are told apart by model class and name must be unique within the generated
        /// BaseRepo.
        /// </summary>
        public RepoClassPrinter PrintMethod(StringBuilder sb, bool setCommand = true)
        {
            var res = Result.Result;
            var arr = (res?.IsArray ?? false) ? "[]" : string.Empty;
            var type = res?.Type ?? string.Empty;
            // Void returns a bare Task. Scalars put `?` after the array brackets (`int[]?`), while
            // objects put it on the element (`X_Result?[]`).
            if (Result.IsVoid)
            {
                sb.AppendTabLine(1, $"public static async Task run(");
            }
            else
            {
                sb.AppendTabLine(1, Result.IsScalar ? $"public static async Task<{type}{arr}?> run(" : $"public static async Task<{type}?{arr}> run(");
            }

            sb.AppendTabLine(2, $"this NpgsqlCommand cmd,");
            sb.AppendTabLine(2, $"{name}_Model model,");
            sb.AppendTabLine(2, $"CancellationToken cancel = default(CancellationToken)");
            sb.AppendTab(1, $")");
            // Scalar and void results become expression-bodied, while object results need a block
            // for the reader statements.
            if (Result.IsScalar || Result.IsVoid)
            {
                sb.Append($" => await ");
            }
            else
            {
                sb.AppendLine();
                sb.AppendTabLine(1, "{");
                sb.AppendTab(2);
            }

            sb.Append($"cmd");
            // SetClearParams always gets the model. SetCommandEndsWith, with typeof(BaseRepo) and
            // `{name}.sql`, is added only when setCommand is true.
            if (setCommand)
                sb.Append($".SetCommandEndsWith(typeof(BaseRepo), \"{name}.sql\")");
            sb.Append($".SetClearParams(model)");

            if (Result.IsScalar)
            {
                sb.AppendLine();
                // The `is T scalar ? scalar : null` pattern yields the typed value, or null when
                // ExecuteScalarAsync returns something else, such as DBNull.
                sb.AppendTabLine(2, ".ExecuteScalarAsync(cancel) is " + type + arr + " scalar ? scalar : null;");
                sb.AppendLine();
            }
            else if (Result.IsVoid)
            {
                sb.AppendLine();
                sb.AppendTabLine(2, ".ExecuteNonQueryAsync(cancel);");
                sb.AppendLine();
            }
            else
            {
                sb.AppendLine(";");
                sb.AppendTabLine(2, $"await using var reader = await cmd.ExecuteReaderAsync(cancel);");
                // A virtual result has no row of its own, so the container is created empty and
                // each Return child is read into its property. Otherwise the result is read first
                // and its Return children after it.
                if (res.IsVirtual)
                {
                    sb.AppendTabLine(2, $"var result = new {type}();");
                    foreach (var item in res.Props.Where(v => v.Action == ResultAction.Return))
                        PrintReader(item);
                }
                else
                {
                    PrintReader(res, true);
                }

                sb.AppendTabLine(2, $"return result;");
                sb.AppendTabLine(1, "}");
                sb.AppendLine();
            }

            return this;

            // Emits reads depth first, using GetArray for arrays and GetFirst otherwise. The root
            // has no Path and writes `result`, while a child with Path `.orders.lines` writes
            // `result.orders.lines`.
            void PrintReader(ResultParserItem item, bool first = false)
            {
                var prepend = first ? "var " : string.Empty;
                sb.AppendTab(2, prepend + $"result{item.Path} = await reader.");
                sb.Append(item.IsArray ? "GetArray" : "GetFirst");
                sb.AppendLine($"<{item.Type}>(cancel);");
                foreach (var pr in item.Props.Where(v => v.Action == ResultAction.Return))
                    PrintReader(pr);
            }
        }

        public RepoClassPrinter PrintModel(StringBuilder sb)
        {
            Model.Print(sb);
            Result.Print(sb);
            return this;
        }
    }

    public class MethodGenerator
    {
        public string MethodSql { get; }
        public string MethodName { get; }
        public string NameGen { get; }
        public string Sql { get; set; }
        public RepoClassPrinter Printer { get; set; }

        /// <summary>
        /// Parsing runs in the constructor, so a conflicting parameter or a broken result structure
        /// throws as soon as the generator is created.
        /// </summary>
        public MethodGenerator(string sqlPath, string nameGen)
        {
            MethodSql = sqlPath;
            MethodName = Helpers.FileNameOnly(sqlPath);
            // Example: schema `public`, table `users` and MethodName `get` give NameGen
            // `public_users_get`, so the model class is `public_users_get_Model`.
            NameGen = nameGen + "_" + MethodName;
            Sql = Helpers.FileReadAllText(sqlPath);
            Printer = new RepoClassPrinter(NameGen, Sql).Parse();
        }

        public void CopyFile(string tableDirectory)
        {
            var path = Helpers.PathCombine(tableDirectory, MethodName + ".sql");
            Sql.ToFileWrite(path);
        }

        public void PrintMethod(StringBuilder sb) => Printer.PrintMethod(sb);
        public void PrintModel(StringBuilder sb) => Printer.PrintModel(sb);
    }

    public class TableGenerator
    {
        public string TableSql { get; }
        public string TableName { get; }
        public IEnumerable<MethodGenerator> Methods { get; }

        public TableGenerator(string sqlPath, string nameGen)
        {
            TableSql = sqlPath;
            TableName = Helpers.PathSplit(sqlPath).Last();
            Methods = Helpers.GetFiles(TableSql)
                .OrderBy(v => v)
                .SelectInstance<MethodGenerator>(v => v.Append(nameGen + "_" + TableName));
        }

        /// <summary>
        /// Copies the SQL files into a freshly recreated Sql/{schema}/{TableName} directory, then
        /// writes `{TableName}.cs`. BaseRepo is partial, so every table file adds its methods to
        /// one class in namespace baseName, and the model and result classes follow outside it.
        /// </summary>
        public void Print(string repoPath, string sqlPath, string baseName)
        {
            var sb = new StringBuilder();
            var tableSqlPathTo = sqlPath.PathCombine(TableName).DirectoryDelete().DirectoryCreate();
            foreach (var item in Methods)
            {
                item.CopyFile(tableSqlPathTo);
            }

            sb.AppendLine("using System;");
            sb.AppendLine("using System.Threading;");
            sb.AppendLine("using System.Threading.Tasks;");
            sb.AppendLine("using Npgsql;");
            sb.AppendLine("using Zenvevel.Postgres;");
            sb.AppendLine();
            sb.AppendLine("// ReSharper disable CheckNamespace");
            sb.AppendLine("// ReSharper disable InconsistentNaming");
            sb.AppendLine("// ReSharper disable UnusedMember.Global");
            sb.AppendLine($"namespace {baseName};");
            sb.AppendLine();
            sb.AppendLine("public static partial class BaseRepo");
            sb.AppendLine("{");
            foreach (var item in Methods)
            {
                item.PrintMethod(sb);
            }

            sb.AppendLine("}");

            foreach (var item in Methods)
            {
                item.PrintModel(sb);
            }

            sb.ToFileWrite(repoPath.PathCombine(TableName + ".cs"));
        }
    }

    public class SchemaGenerator
    {
        public string SchemaSql { get; }
        public string SchemaName { get; }
        public IEnumerable<TableGenerator> Tables { get; }

        public SchemaGenerator(string sqlPath, string baseName)
        {
            SchemaSql = sqlPath;
            SchemaName = Helpers.PathSplit(sqlPath).Last();
            // Tables are sorted by path for a stable output order. SchemaName is the prefix that
            // TableGenerator extends with the table name.
            Tables = Helpers.GetDirectories(SchemaSql)
                .OrderBy(v => v)
                .SelectInstance<TableGenerator>(v => v.Append(SchemaName));
        }

        /// <summary>
        /// Writes the embedded resource ending in `project.csproj` as `{baseName}.csproj`, and each
        /// schema of a base writes that same path. Repo/{SchemaName} and Sql/{SchemaName} are then
        /// reset before the tables fill them.
        /// </summary>
        public void Print(string path, string baseName)
        {
            this.GetType().Assembly
                .GetResource(v => v.EndsWith("project.csproj"))
                .AsString()
                .ToFileWrite(path.PathCombine(baseName + ".csproj"));

            var repoPath = path.PathCombine("Repo")
                .PathCombine(SchemaName)
                .DirectoryDelete()
                .DirectoryCreate();

            var sqlPath = path.PathCombine("Sql")
                .PathCombine(SchemaName)
                .DirectoryDelete()
                .DirectoryCreate();

            foreach (var item in Tables)
            {
                item.Print(repoPath, sqlPath, baseName);
            }
        }
    }

    public class BaseGenerator
    {
        public string BaseSql { get; }
        public string BaseName { get; }
        public IEnumerable<SchemaGenerator> Schemas { get; }

        public BaseGenerator(string sqlPath)
        {
            BaseSql = sqlPath;
            BaseName = Helpers.PathSplit(sqlPath).Last();
            // The base directory's name becomes the output folder and the namespace of the
            // generated code.
            Schemas = Helpers.GetDirectories(BaseSql)
                .OrderBy(v => v)
                .SelectInstance<SchemaGenerator>(v => v.Append(BaseName));
        }

        public void Print(string path)
        {
            var repoPath = path.PathCombine(BaseName)
                .DirectoryDelete()
                .DirectoryCreate();

            foreach (var item in Schemas)
            {
                item.Print(repoPath, BaseName);
            }
        }
    }
}
