/*
 * Extension methods that wrap Npgsql commands, connections and readers so a whole database round
 * trip can be written as one fluent chain. Most command and connection helpers have a twin that
 * takes the Task of the previous step, awaits it and forwards, so calls such as WithTransaction,
 * SetCommand, SetParams, Execute and Close can follow one another without separate awaits. A
 * command carries its text, parameters and an optional transaction from step to step, and Close,
 * Commit or Rollback end that transaction. Table helpers derive a schema from the value-type and
 * string properties of T, create the table if it is missing, then fill it either by binary COPY or
 * by a DataAdapter insert. Reader helpers turn rows into scalars, objects, arrays or dictionaries
 * by matching columns to properties by name, and most of them then advance to the next result set
 * so several sets can be read in turn.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Zenvevel.Extensions;
using Npgsql;
using NpgsqlTypes;
using static Zenvevel.Postgres.Helpers;
using static Zenvevel.Extensions.Helpers;

namespace Zenvevel.Postgres;

public static class Helpers
{
    private const string NpgUrlPattern =
        @"^(postgres(?:ql)?:\/\/)?(?:([^:@\/]+)(?::([^@]+))?@)?([^:\/]+)(?::(\d+))?(?:\/([A-Za-z0-9_]+))?$";

    /// <summary>
    /// Ends a command's unit of work: an attached transaction is committed before it is disposed,
    /// then the command itself is disposed. Without a transaction only the command is disposed. The
    /// connection stays open for the caller.
    /// </summary>
    public static async Task Close(this NpgsqlCommand @this, CancellationToken cancel = default)
    {
        if (@this.Transaction is not null)
        {
            await @this.Transaction.CommitAsync(cancel);
            await @this.Transaction.DisposeAsync();
        }

        await @this.DisposeAsync();
    }


    /// <summary>
    /// Awaits the pending command and closes it; cancel is used for the commit.
    /// </summary>
    public static async Task Close(this Task<NpgsqlCommand> @this, CancellationToken cancel = default)
    {
        await (await @this).Close(cancel);
    }


    /// <summary>
    /// Fill executes the SelectCommand and adds one table per result set to the new DataSet. Only
    /// the adapter is disposed here, not the command.
    /// </summary>
    public static DataSet GetDataSet(this NpgsqlCommand @this)
    {
        using var adapter = new NpgsqlDataAdapter();
        adapter.SelectCommand = @this;
        adapter.InsertCommand = @this;
        adapter.DeleteCommand = @this;
        adapter.UpdateCommand = @this;

        var ds = new DataSet();
        adapter.Fill(ds);

        return ds;
    }

    /// <summary>
    /// Awaits the pending command, runs it as a non-query and hands the same command on, so the
    /// chain can continue, for example to Close.
    /// </summary>
    public static async Task<NpgsqlCommand> Execute(this Task<NpgsqlCommand> @this,
        CancellationToken cancel = default)
    {
        var cmd = await @this;
        await cmd.Execute(cancel);
        return cmd;
    }

    /// <summary>
    /// The scalar from ExecuteScalarAsync is passed through AsType&lt;T&gt; from the extensions
    /// library.
    /// </summary>
    public static async Task<T?> ExecuteScalar<T>(this NpgsqlCommand @this, CancellationToken cancel = default)
    {
        return await @this.ExecuteScalarAsync(cancel).AsType<T>();
    }

    public static async Task<T?> ExecuteScalar<T>(this Task<NpgsqlCommand> async, CancellationToken cancel = default)
    {
        return await (await async).ExecuteScalar<T>(cancel);
    }


    /// <summary>
    /// Runs a command whose rows name cursors in their first column, such as a function returning
    /// refcursors. It then replaces the command text with one fetch-all and one close per cursor
    /// and runs it again, so each cursor becomes its own result set in the returned reader.
    /// Example: rows c1 and c2 give fetch all from "c1"; close "c1"; followed by the same for c2.
    /// Postgres keeps such cursors only until the transaction ends, so the command normally needs
    /// WithTransaction.
    /// </summary>
    public static async Task<NpgsqlDataReader> ExecuteFuncReader(this NpgsqlCommand @this,
        CancellationToken cancel = default)
    {
        var sql = new StringBuilder();
        var reader = await @this.ExecuteReaderAsync(cancel);

        while (await reader.ReadAsync())
            sql.AppendLine($"fetch all from \"{reader[0]}\"; close \"{reader[0]}\";");

        // The first reader must be closed before the command runs again, because an Npgsql
        // connection serves one open reader at a time.
        await reader.CloseAsync();

        // The command text is overwritten here, so running the original call again requires
        // setting the text first.
        @this.CommandText = sql.ToString();
        return await @this.ExecuteReaderAsync(cancel);
    }

    /// <summary>
    /// Removes every parameter so the command can be bound to a new model, and returns the command
    /// for chaining.
    /// </summary>
    public static NpgsqlCommand ClearParams(this NpgsqlCommand @this)
    {
        @this.Parameters.Clear();
        return @this;
    }


    public static async Task<NpgsqlCommand> ClearParams(this Task<NpgsqlCommand> @this, CancellationToken cancel = default)
    {
        return (await @this).ClearParams();
    }

    public static NpgsqlCommand SetParams<T>(this NpgsqlCommand @this, T model)
    {
        var props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
        foreach (var prop in props)
        {
            var value = prop.GetValue(model);
            var type = prop.PropertyType;
            if (type == typeof(object) && value is not null) type = value.GetType();

            @this.Parameters.Add(new NpgsqlParameter
            {
                Value = value ?? DBNull.Value, NpgsqlDbType = type.ToNpgsqlDbType(), ParameterName = prop.Name
            });
        }

        return @this;
    }


    public static async Task<NpgsqlCommand> SetParams<T>(this Task<NpgsqlCommand> @this, T model,
        CancellationToken cancel = default)
    {
        return (await @this).SetParams(model);
    }

    public static NpgsqlCommand SetClearParams<T>(this NpgsqlCommand @this, T model)
    {
        return @this.ClearParams().SetParams(model);
    }

    public static async Task<NpgsqlCommand> SetClearParams<T>(this Task<NpgsqlCommand> @this, T model,
        CancellationToken cancel = default)
    {
        // The clear and the set both run on the awaited command, in that order, so only the
        // model's parameters remain.
        return await @this.ClearParams(cancel).SetParams(model, cancel);
    }

    public static NpgsqlCommand SetCommand(this NpgsqlCommand @this, string sql)
    {
        @this.CommandText = sql;
        return @this;
    }

    /// <summary>
    /// Loads the command text from an embedded resource in the assembly of type. Before the
    /// ends-with test, both the resource name and where get a leading dot and have their dots
    /// turned into underscores, so a match must start at a segment boundary. Example: where
    /// GetUser.sql becomes _GetUser_sql and matches App.GetUser.sql (_App_GetUser_sql) but not
    /// App.XGetUser.sql. Because dots and underscores are treated alike, App.GetUser_sql would
    /// match too.
    /// </summary>
    public static NpgsqlCommand SetCommandEndsWith(this NpgsqlCommand @this, Type type, string where)
    {
        @this.CommandText = type.Assembly.GetResource(v => ('.' + v).Replace('.', '_').EndsWith(('.' + where).Replace('.', '_')))
            .AsString();
        return @this;
    }

    public static NpgsqlCommand SetCommandEndsWith<T>(this NpgsqlCommand @this, string where)
    {
        return @this.SetCommandEndsWith(typeof(T), where);
    }

    public static async Task<NpgsqlCommand> SetCommand(this Task<NpgsqlCommand> @this, string sql,
        CancellationToken cancel = default)
    {
        return (await @this).SetCommand(sql);
    }

    public static NpgsqlCommand SetCommand(this NpgsqlCommand @this, StringBuilder sql)
    {
        return @this.SetCommand(sql.ToString());
    }

    public static async Task<NpgsqlCommand> SetCommand(this Task<NpgsqlCommand> @this, StringBuilder sql,
        CancellationToken cancel = default)
    {
        return (await @this).SetCommand(sql);
    }

    /// <summary>
    /// Builds the text by letting act append to a fresh StringBuilder, then sets it on the command.
    /// </summary>
    public static NpgsqlCommand SetCommand(this NpgsqlCommand @this, Action<StringBuilder> act)
    {
        var sb = new StringBuilder();
        act(sb);
        return @this.SetCommand(sb);
    }

    public static async Task<NpgsqlCommand> SetCommand(this Task<NpgsqlCommand> @this, Action<StringBuilder> act,
        CancellationToken cancel = default)
    {
        return (await @this).SetCommand(act);
    }


    /// <summary>
    /// Runs the command as a non-query. The affected-row count is discarded and the command is
    /// returned for chaining.
    /// </summary>
    public static async Task<NpgsqlCommand> Execute(this NpgsqlCommand @this, CancellationToken cancel = default)
    {
        await @this.ExecuteNonQueryAsync(cancel);
        return @this;
    }


    /// <summary>
    /// Begins a transaction on the command's connection and attaches it to the command. The
    /// connection must already be open. Commit, Rollback or Close end the transaction.
    /// </summary>
    public static async Task<NpgsqlCommand> WithTransaction(this NpgsqlCommand @this, CancellationToken cancel = default)
    {
        @this.Transaction = await @this.Connection.BeginTransactionAsync(cancel);
        return @this;
    }

    public static async Task<NpgsqlCommand> WithTransaction(this Task<NpgsqlCommand> @this,
        CancellationToken cancel = default)
    {
        var cmd = await @this;
        cmd.Transaction = await cmd.Connection.BeginTransactionAsync(cancel);
        return cmd;
    }

    /// <summary>
    /// Commits and disposes the attached transaction; a command without a transaction is returned
    /// untouched.
    /// </summary>
    public static async Task<NpgsqlCommand> Commit(this NpgsqlCommand @this, CancellationToken cancel = default)
    {
        if (@this.Transaction is null) return @this;
        await @this.Transaction.CommitAsync(cancel);
        await @this.Transaction.DisposeAsync();

        return @this;
    }

    public static async Task<NpgsqlCommand> Commit(this Task<NpgsqlCommand> @this, CancellationToken cancel = default)
    {
        return await (await @this).Commit(cancel);
    }


    /// <summary>
    /// Rolls back and disposes the attached transaction; with none, it returns at once.
    /// </summary>
    public static async Task<NpgsqlCommand> Rollback(this NpgsqlCommand @this, CancellationToken cancel = default)
    {
        if (@this.Transaction is null) return @this;
        await @this.Transaction.RollbackAsync(cancel);
        await @this.Transaction.DisposeAsync();

        return @this;
    }


    public static async Task<NpgsqlCommand> Rollback(this Task<NpgsqlCommand> @this, CancellationToken cancel = default)
    {
        return await (await @this).Rollback(cancel);
    }

    /// <summary>
    /// Copies rows into a table with binary COPY, after creating the table from T's value-type and
    /// string properties if it does not exist. The same properties, in the same order, form the
    /// column list and supply each row's values, because binary COPY takes fields by position. Null
    /// property values are written as SQL NULL; other values are written with the database type
    /// derived from the property type.
    /// </summary>
    public static async Task<NpgsqlConnection> BulkInsert<T>(this NpgsqlConnection @this, string tableName,
        IEnumerable<T> array,
        string scheme = "public", bool temp = false, CancellationToken cancel = default)
        where T : class
    {
        await @this.CreateTable<T>(tableName, scheme, temp, cancel);

        // A temporary table gets no schema prefix, since Postgres places temporary tables in a
        // special schema and does not accept a schema name for them.
        scheme = temp ? string.Empty : $"{scheme.QuoteIdentifier()}.";
        tableName = tableName.QuoteIdentifier();

        var propList = GetBasedProperties(typeof(T));
        var props = propList.Select(v => v.Name).ToArray();
        var cols = string.Join(',', props.Select(v => $"\"{v}\""));

        // The importer is disposed at scope end. If an exception skips CompleteAsync, Npgsql
        // cancels the import and keeps none of the rows.
        await using var writer =
            await @this.BeginBinaryImportAsync($"copy {scheme}{tableName} ({cols}) from stdin (format binary);", cancel);

        foreach (var row in array)
        {
            await writer.StartRowAsync(cancel);
            foreach (var prop in propList)
            {
                // Example: an int? property reduces through ToOriginalType to int and then maps to
                // Integer; an enum property also maps to Integer.
                var type = prop.PropertyType.ToOriginalType().ToNpgsqlDbType();
                var value = prop.GetValue(row);
                if (value is null) await writer.WriteNullAsync(cancel);
                else await writer.WriteAsync(value, type, cancel);
            }
        }

        // Only CompleteAsync finishes the COPY and makes the written rows stick.
        await writer.CompleteAsync(cancel);

        return @this;
    }

    public static async Task<NpgsqlConnection> BulkInsert<T>(this Task<NpgsqlConnection> @this, string tableName,
        IEnumerable<T> array,
        string scheme = "public", bool temp = false, CancellationToken cancel = default)
        where T : class
    {
        var connection = await @this;
        await connection.BulkInsert(tableName, array, scheme, temp, cancel);
        return connection;
    }

    /// <summary>
    /// Creates a command on the connection with its text set. The caller owns the command and
    /// disposes it.
    /// </summary>
    public static NpgsqlCommand CreateCommand(this NpgsqlConnection @this, string sql)
    {
        var cmd = @this.CreateCommand();
        cmd.CommandText = sql;
        return cmd;
    }

    public static NpgsqlCommand CreateCommand(this NpgsqlConnection @this, StringBuilder sql)
    {
        return @this.CreateCommand(sql.ToString());
    }


    public static NpgsqlCommand CreateCommand(this NpgsqlConnection @this, Action<StringBuilder> sql)
    {
        var sb = new StringBuilder();

        sql(sb);

        return @this.CreateCommand(sb);
    }

    /// <summary>
    /// Inserts the rows of table through a data adapter, after creating the table if it is missing.
    /// Each parameter is bound through SourceColumn to the DataTable column with the same property
    /// name, and Update runs the insert once for every row in Added state, reading each value from
    /// that row. The columns of table must therefore carry T's property names.
    /// </summary>
    public static async Task<NpgsqlConnection> InsertInto<T>(this NpgsqlConnection @this, string tableName,
        DataTable table,
        string scheme = "public", bool temp = false, CancellationToken cancel = default)
        where T : class
    {
        await @this.CreateTable<T>(tableName, scheme, temp, cancel);

        scheme = temp ? string.Empty : $"{scheme.QuoteIdentifier()}.";
        tableName = tableName.QuoteIdentifier();

        var propList = GetBasedProperties(typeof(T));

        var props = propList.Select(v => v.Name).ToArray();
        var cols = props.Select(v => $"\"{v}\"").Join(",");
        var values = props.Select(v => $"@{v}").Join(",");

        var cmd = @this.CreateCommand($"insert into {scheme}{tableName} ({cols}) values ({values});");

        try
        {
            foreach (var prop in propList)
            {
                var propType = prop.PropertyType.ToOriginalType();
                // The starting value is only a typed placeholder, an empty string or the default
                // of the reduced type (0 for int or an enum, Guid.Empty for Guid). Update replaces
                // it from the row's column before each insert.
                cmd.Parameters.Add(new NpgsqlParameter
                {
                    ParameterName = prop.Name,
                    NpgsqlValue = propType == typeof(string) ? string.Empty : Activator.CreateInstance(propType),
                    NpgsqlDbType = propType.ToNpgsqlDbType(),
                    Direction = ParameterDirection.Input,
                    IsNullable = prop.PropertyType.IsNullable(),
                    SourceColumn = prop.Name,
                });
            }

            using var adapter = new NpgsqlDataAdapter();
            adapter.InsertCommand = cmd;
            adapter.Update(table);

            return @this;
        }
        finally
        {
            // The command is disposed whether or not the insert succeeds; the connection stays
            // open for the caller.
            if (cmd is not null)
                await cmd.DisposeAsync();
        }
    }

    /// <summary>
    /// Turns the items into a DataTable whose columns follow T's properties. Each item becomes a
    /// row in Added state, so the DataTable overload inserts every item.
    /// </summary>
    public static async Task<NpgsqlConnection> InsertInto<T>(this NpgsqlConnection @this, string
            tableName,
        IEnumerable<T> array, string scheme = "public", bool temp = false,
        CancellationToken cancel = default)
        where T : class
    {
        var table = array.ToDataTable(null);
        return await @this.InsertInto<T>(tableName, table, scheme, temp, cancel);
    }

    public static async Task<NpgsqlConnection> InsertInto<T>(this Task<NpgsqlConnection> @this, string tableName,
        IEnumerable<T> array,
        string scheme = "public", bool temp = false, CancellationToken cancel = default)
        where T : class
    {
        var connection = await @this;
        await connection.InsertInto(tableName, array, scheme, temp, cancel);
        return connection;
    }

    /// <summary>
    /// Builds a DataTable with one column per value-type or string property of T, typed by
    /// ToOriginalType, so an int? property or an enum property becomes an int column. A column
    /// allows DBNull for strings and Nullable types. A null source yields the empty table with its
    /// columns; otherwise each item becomes one row with its values in property order.
    /// </summary>
    public static DataTable ToDataTable<T>(this IEnumerable<T>? @this, string? tableName = null) where T : class
    {
        var type = typeof(T);
        var table = new DataTable { TableName = tableName ?? type.Name };
        var propertyInfos = type.GetBasedProperties();

        propertyInfos.Select(v =>
        {
            var typeVal = v.PropertyType.ToOriginalType();

            var col = new DataColumn();
            col.AllowDBNull = v.PropertyType == typeof(string) || v.PropertyType.IsNullable();
            col.DataType = typeVal;
            col.ColumnName = v.Name;
            return col;
        }).ToArray().Act(table.Columns.AddRange);

        if (@this is null) return table;

        @this.Select(item => propertyInfos.Select(v => v.GetValue(item)).ToArray())
            .ForEach(v => table.Rows.Add(v));

        return table;
    }

    /// <summary>
    /// Truncates the quoted schema.table. The cascade flag is passed to AppendWhere together with
    /// the " cascade" suffix, and the statement ends with a semicolon.
    /// </summary>
    public static async Task<NpgsqlConnection> TruncateTable(this NpgsqlConnection @this, string tableName,
        string scheme = "public", bool cascade = false, CancellationToken cancel = default)
    {
        scheme = scheme.QuoteIdentifier();
        tableName = tableName.QuoteIdentifier();
        var cmd = @this.CreateCommand(v => v.Append($"truncate table {scheme}.{tableName}")
            .AppendWhere(cascade, " cascade").AppendLine(";"));

        try
        {
            await cmd.ExecuteNonQueryAsync(cancel);
            return @this;
        }
        finally
        {
            if (cmd is not null)
                await cmd.DisposeAsync();
        }
    }

    public static async Task<NpgsqlConnection> TruncateTable(this Task<NpgsqlConnection> @this, string tableName,
        string scheme = "public", bool cascade = false, CancellationToken cancel = default)
    {
        return await (await @this).TruncateTable(tableName, scheme, cascade, cancel);
    }


    public static string NpgsqlConnectionString(this string @this)
    {
        // Blank input fails here rather than later, when a connection is opened.
        if (string.IsNullOrWhiteSpace(@this))
            throw new InvalidOperationException("The ConnectionString property has not been initialized.");

        if (!@this.StartsWith("postgres"))
            return @this;

        var match = new Regex(NpgUrlPattern).Match(@this);

        if (match.Success)
        {
            if (!int.TryParse(match.Groups[5].Value, out var port)) port = NpgsqlConnection.DefaultPort;

            var connectionString = new NpgsqlConnectionStringBuilder
            {
                Username = match.Groups[2].Value,
                Password = match.Groups[3].Value,
                Host = match.Groups[4].Value,
                Port = port,
                Database = match.Groups[6].Value
            };

            @this = connectionString.ToString();
        }
        else
        {
            throw new InvalidOperationException("Invalid PostgreSQL connection string format.");
        }

        return @this;
    }

    /// <summary>
    /// Normalizes the string, then opens a new connection. The caller owns the open connection and
    /// must dispose it.
    /// </summary>
    public static async Task<NpgsqlConnection> CreateNpgsqlConnection(this string @this,
        CancellationToken cancel = default)
    {
        @this = @this.NpgsqlConnectionString();
        var result = new NpgsqlConnection(@this);
        await result.OpenAsync(cancel);
        return result;
    }

    public static async Task<NpgsqlConnection> CreateNpgsqlConnection(this NpgsqlConnectionStringBuilder @this,
        CancellationToken cancel = default)
    {
        return await @this.ToString().CreateNpgsqlConnection(cancel);
    }

    public static async Task<NpgsqlConnection> CreateNpgsqlConnection(this Task<string> @async,
        CancellationToken cancel = default)
    {
        return await (await @async).CreateNpgsqlConnection(cancel);
    }

    /// <summary>
    /// Keeps the properties that map to a single column: value types and strings. Interfaces are
    /// not classes, so collection interfaces pass the first filter; the second filter drops those
    /// whose type name is the generic ICollection one.
    /// </summary>
    private static PropertyInfo[] WhereBasedTypes(this PropertyInfo[] @this) =>
        @this.Where(v => !v.PropertyType.IsClass || v.PropertyType == typeof(string))
            .Where(v => !v.PropertyType.Name.Equals("ICollection`1")).ToArray();

    private static PropertyInfo[] GetBasedProperties(this Type @this) => @this.GetProperties().WhereBasedTypes();
    /// <summary>
    /// Reference types and Nullable&lt;&gt; count as nullable; Nullable&lt;&gt; is recognized
    /// because its generic type name begins with Nullable.
    /// </summary>
    private static bool IsNullable(this Type @this) => @this.IsClass || @this.Name.StartsWith("Nullable");

    /// <summary>
    /// Wraps the name in double quotes and doubles any embedded quote. Example: my"tbl becomes
    /// "my""tbl"; null gives an empty quoted name.
    /// </summary>
    private static string QuoteIdentifier(this string? @this) => $"\"{@this?.Replace("\"", "\"\"")}\"";


    /// <summary>
    /// Creates the table if it does not exist, with one column per value-type or string property of
    /// T. Each column gets its SQL type from ToNpgsqlDbTypeString and "not null" unless its type is
    /// Nullable or string. Example: int Id gives "Id" integer not null, and string Name gives
    /// "Name" text  null. A property type without a mapping throws while the column list is joined,
    /// before any SQL runs, which also stops BulkInsert and InsertInto. An existing table is left
    /// as it is.
    /// </summary>
    public static async Task<NpgsqlConnection> CreateTable<T>(this NpgsqlConnection @this, string tableName,
        string scheme = "public", bool temp = false, CancellationToken cancel = default)
    {
        var props = typeof(T).GetBasedProperties().Select(v =>
        {
            var name = $"\"{v.Name}\"";
            var type = v.PropertyType.ToNpgsqlDbTypeString();
            var nl = !(v.PropertyType.IsNullable() || v.PropertyType == typeof(string)) ? "not" : string.Empty;
            return $"{name} {type} {nl} null";
        }).Join(",");

        var tempName = temp ? "temp" : string.Empty;
        scheme = temp ? string.Empty : $"{scheme.QuoteIdentifier()}.";
        tableName = tableName.QuoteIdentifier();
        var cmd = @this.CreateCommand($"create {tempName} table if not exists {scheme}{tableName} ({props});");

        try
        {
            await cmd.ExecuteNonQueryAsync(cancel);
            return @this;
        }
        finally
        {
            if (cmd is not null)
                await cmd.DisposeAsync();
        }
    }

    public static async Task<NpgsqlConnection> CreateTable<T>(this Task<NpgsqlConnection> @this, string tableName,
        string scheme = "public", bool temp = false, CancellationToken cancel = default)
    {
        return await (await @this).CreateTable<T>(tableName, scheme, temp, cancel);
    }


    /// <summary>
    /// Drops the quoted schema.table if it exists and returns the connection for chaining.
    /// </summary>
    public static async Task<NpgsqlConnection> DropTable(this NpgsqlConnection @this, string tableName,
        string scheme = "public",
        CancellationToken cancel = default)
    {
        scheme = scheme.QuoteIdentifier();
        tableName = tableName.QuoteIdentifier();
        var cmd = @this.CreateCommand(v => v.Append($"drop table if exists {scheme}.{tableName};"));
        try
        {
            await cmd.ExecuteNonQueryAsync(cancel);
            return @this;
        }
        finally
        {
            if (cmd is not null)
                await cmd.DisposeAsync();
        }
    }

    public static async Task<NpgsqlConnection> DropTable(this Task<NpgsqlConnection> @this, string tableName,
        string scheme = "public",
        CancellationToken cancel = default)
    {
        return await (await @this).DropTable(tableName, scheme, cancel);
    }

    /// <summary>
    /// Makes sure the database named in the connection string exists. It connects with the same
    /// settings to the postgres maintenance database, checks pg_database for the name and issues
    /// create database when it is absent. CREATE DATABASE takes no parameters, so the name goes in
    /// as a quoted identifier. The input string is returned as given, not in its converted form,
    /// and the maintenance connection is disposed on return.
    /// </summary>
    public static async Task<string> CreateDbIfNotExists(this string @this, CancellationToken cancel = default)
    {
        var builder = new NpgsqlConnectionStringBuilder(@this.NpgsqlConnectionString());
        var dbName = builder.Database;
        builder.Database = "postgres";
        await using var connection = await builder.CreateNpgsqlConnection(cancel);
        var cmd = connection.CreateCommand()
            .SetCommand("select exists(select from pg_database where datname = @dbName)");
        try
        {
            cmd.Parameters.AddWithValue("dbName", (object?)dbName ?? DBNull.Value);
            var exists = await cmd.ExecuteScalar<bool>(cancel);
            if (exists)
            {
                return @this;
            }

            // The same command object is reused: its parameter is cleared and its text replaced
            // before the create statement runs.
            await cmd.ClearParams().SetCommand("create database " + dbName.QuoteIdentifier()).ExecuteNonQueryAsync(cancel);
            return @this;
        }
        finally
        {
            if (cmd is not null)
                await cmd.DisposeAsync();
        }
    }

    /// <summary>
    /// Awaits the string and runs the check without a cancellation token.
    /// </summary>
    public static async Task<string> CreateDbIfNotExists(this Task<string> @this)
    {
        var connectionString = await @this;
        return await connectionString.CreateDbIfNotExists();
    }
    
    /// <summary>
    /// Scalar types for which Get&lt;T&gt; returns the first cell of the first row directly,
    /// instead of mapping columns to properties.
    /// </summary>
    private static readonly Type[] Types = new []
    {
        typeof(Guid),
        typeof(Guid?),
        typeof(short),
        typeof(short?),
        typeof(int),
        typeof(int?),
        typeof(long),
        typeof(long?),
        typeof(uint),
        typeof(uint?),
        typeof(float),
        typeof(float?),
        typeof(double),
        typeof(double?),
        typeof(decimal),
        typeof(decimal?),
        typeof(bool),
        typeof(bool?),
        typeof(DateTime),
        typeof(DateTime?),
        typeof(TimeSpan),
        typeof(TimeSpan?),
        typeof(string),
        typeof(byte[]),
        typeof(byte?[]),
        typeof(Dictionary<string, string>),
        typeof(IPAddress),
        typeof(PhysicalAddress),
    };
    
    /// <summary>
    /// Types that the reader helpers read from column 0 of each row; any other T is built as an
    /// object from the columns that match its properties by name. Besides the scalars, the list
    /// holds their array forms.
    /// </summary>
    private static readonly Type[] ReaderTypes = new []
    {
        typeof(Guid),
        typeof(Guid?),
        typeof(Guid[]),
        typeof(Guid?[]),
        typeof(short),
        typeof(short?),
        typeof(short[]),
        typeof(short?[]),
        typeof(int),
        typeof(int?),
        typeof(int[]),
        typeof(int?[]),
        typeof(long),
        typeof(long?),
        typeof(long[]),
        typeof(long?[]),
        typeof(uint),
        typeof(uint?),
        typeof(uint[]),
        typeof(uint?[]),
        typeof(float),
        typeof(float?),
        typeof(float[]),
        typeof(float?[]),
        typeof(double),
        typeof(double?),
        typeof(double[]),
        typeof(double?[]),
        typeof(decimal),
        typeof(decimal?),
        typeof(decimal[]),
        typeof(decimal?[]),
        typeof(bool),
        typeof(bool?),
        typeof(bool[]),
        typeof(bool?[]),
        typeof(DateTime),
        typeof(DateTime?),
        typeof(DateTime[]),
        typeof(DateTime?[]),
        typeof(TimeSpan),
        typeof(TimeSpan?),
        typeof(TimeSpan[]),
        typeof(TimeSpan?[]),
        typeof(string),
        typeof(string[]),
        typeof(byte),
        typeof(byte?),
        typeof(byte[]),
        typeof(byte?[]),
        typeof(byte[][]),
        typeof(byte?[][]),
        typeof(Dictionary<string, string>),
        typeof(Dictionary<string, string>[]),
        typeof(IPAddress),
        typeof(IPAddress[]),
        typeof(PhysicalAddress),
        typeof(PhysicalAddress[])
    };

    /// <summary>
    /// Reads a DataTable into T in one of three ways. A listed scalar whose type equals the first
    /// column's type yields the first cell. A class that is not an array yields a new instance
    /// filled from the first row, with property and column names matched case-insensitively, or
    /// default when there are no rows. An array yields one element per row, filled the same way.
    /// Any other T, such as int read from a bigint column, yields default.
    /// </summary>
    public static T? Get<T>(this DataTable table)
    {
        var res = typeof(T);

        if (Types.Contains(res) && res == table.Columns[0].DataType && table.Rows.Count > 0)
            return table.Rows[0][0].AsType<T>();

        if (res.IsClass && !res.IsArray)
        {
            if (table.Rows.Count <= 0) return default;

            var val = Activator.CreateInstance<T>();
            var props = typeof(T).GetProperties();
            var cols = table.Columns.Cast<DataColumn>().ToArray();

            foreach (var prop in props)
            {
                foreach (var col in cols)
                {
                    if (!prop.Name.Equals(col.ColumnName, StringComparison.OrdinalIgnoreCase)) continue;
                    
                    // DBNull becomes null; any other cell value is assigned as is, so the property
                    // type must accept the column's type.
                    prop.SetValue(val, table.Rows[0][col] is DBNull 
                        ? null 
                        : table.Rows[0][col]);
                    break;
                }
            }

            return val;
        }
        
        if (res.IsArray)
        {
            var elType = res.GetElementType()!;
            var val = Array.CreateInstance(elType, table.Rows.Count);
            var cols = table.Columns.Cast<DataColumn>().ToArray();
            var props = elType.GetProperties();
            // Property–column pairs are matched once up front, so the per-row loop only copies
            // values.
            var propInfos = props.SelectMany(v => cols
                    .Select(c => new { prop = v, col = c }))
                .Where(v => v.prop.Name.Equals(v.col.ColumnName, StringComparison.OrdinalIgnoreCase))
                .ToArray();

            for (var index = 0; index < table.Rows.Count; index++)
            {
                // Each element needs a public parameterless constructor for
                // Activator.CreateInstance, unless the element is a value type.
                var t = Activator.CreateInstance(elType);
                foreach (var prop in propInfos)
                {
                    var value = table.Rows[index][prop.col];

                    prop.prop.SetValue(t, value is DBNull
                        ? null
                        : value);
                }

                val.SetValue(t, index);
            }
            
            return val.AsType<T>();
        }

        return default;
    }

    private static Type UnwrapNullableType(this Type @this) => Nullable.GetUnderlyingType(@this) ?? @this;

    private static Type EnumAsIntType(this Type @this) => @this.IsEnum ? typeof(int) : @this;

    /// <summary>
    /// Takes the first generic argument of any generic type, not only of Nullable; for example,
    /// Dictionary&lt;string, string&gt; yields string.
    /// </summary>
    private static Type UnwrapGenericType(this Type @this) =>
        @this.IsGenericType ? @this.GenericTypeArguments.First() : @this;

    /// <summary>
    /// Reduces a property type to the CLR type used for mapping: a generic type becomes its first
    /// type argument, a Nullable is unwrapped and an enum becomes int. Example:
    /// Nullable&lt;Color&gt; gives Color after the generic step and int after the enum step;
    /// List&lt;long&gt; gives long.
    /// </summary>
    private static Type ToOriginalType(this Type @this) => @this.UnwrapGenericType().UnwrapNullableType().EnumAsIntType();

    /// <summary>
    /// Maps a CLR type to an NpgsqlDbType for parameters and binary COPY. byte[] is checked first,
    /// so it maps to Bytea rather than to an array of bytes; other arrays combine Array with the
    /// type of their element after ToOriginalType. Unmapped types give Unknown instead of throwing.
    /// Example: int?[] has element int?, which reduces to int and gives Array | Integer.
    /// </summary>
    public static NpgsqlDbType ToNpgsqlDbType(this Type @this) =>
        (@this == typeof(byte[]) ? NpgsqlDbType.Bytea : @this.IsArray ? @this.GetElementType()?.ToOriginalType() switch
        {
            var t when t == typeof(bool) => NpgsqlDbType.Array | NpgsqlDbType.Boolean,
            var t when t == typeof(int) => NpgsqlDbType.Array | NpgsqlDbType.Integer,
            var t when t == typeof(short) => NpgsqlDbType.Array | NpgsqlDbType.Smallint,
            var t when t == typeof(long) => NpgsqlDbType.Array | NpgsqlDbType.Bigint,
            var t when t == typeof(float) => NpgsqlDbType.Array | NpgsqlDbType.Real,
            var t when t == typeof(double) => NpgsqlDbType.Array | NpgsqlDbType.Double,
            var t when t == typeof(decimal) => NpgsqlDbType.Array | NpgsqlDbType.Numeric,
            var t when t == typeof(Guid) => NpgsqlDbType.Array | NpgsqlDbType.Uuid,
            var t when t == typeof(byte[]) => NpgsqlDbType.Array | NpgsqlDbType.Bytea,
            var t when t == typeof(string) => NpgsqlDbType.Array | NpgsqlDbType.Text,
            var t when t == typeof(DateTime) => NpgsqlDbType.Array | NpgsqlDbType.Timestamp,
            var t when t == typeof(TimeSpan) => NpgsqlDbType.Array | NpgsqlDbType.Interval,
            _ => NpgsqlDbType.Unknown,
        } : @this.ToOriginalType() switch
        {
            var t when t == typeof(bool) => NpgsqlDbType.Boolean,
            var t when t == typeof(int) => NpgsqlDbType.Integer,
            var t when t == typeof(short) => NpgsqlDbType.Smallint,
            var t when t == typeof(long) => NpgsqlDbType.Bigint,
            var t when t == typeof(float) => NpgsqlDbType.Real,
            var t when t == typeof(double) => NpgsqlDbType.Double,
            var t when t == typeof(decimal) => NpgsqlDbType.Numeric,
            var t when t == typeof(Guid) => NpgsqlDbType.Uuid,
            var t when t == typeof(byte[]) => NpgsqlDbType.Bytea,
            var t when t == typeof(string) => NpgsqlDbType.Text,
            var t when t == typeof(DateTime) => NpgsqlDbType.Timestamp,
            var t when t == typeof(TimeSpan) => NpgsqlDbType.Interval,
            _ => NpgsqlDbType.Unknown,
        });

    /// <summary>
    /// Maps a CLR type to the SQL type name used in create table, with the same reduction as
    /// ToNpgsqlDbType, but a type without a mapping throws. Example: decimal? gives numeric and
    /// Guid[] gives uuid[].
    /// </summary>
    public static string ToNpgsqlDbTypeString(this Type @this) =>
        @this.IsArray
            ? @this.GetElementType()?.ToOriginalType() switch
            {
                var t when t == typeof(bool) => "boolean[]",
                var t when t == typeof(int) => "integer[]",
                var t when t == typeof(short) => "smallint[]",
                var t when t == typeof(long) => "bigint[]",
                var t when t == typeof(float) => "real[]",
                var t when t == typeof(double) => "double precision[]",
                var t when t == typeof(decimal) => "numeric[]",
                var t when t == typeof(string) => "text[]",
                var t when t == typeof(Guid) => "uuid[]",
                var t when t == typeof(byte[]) => "bytea",
                var t when t == typeof(DateTime) => "timestamp[]",
                var t when t == typeof(TimeSpan) => "interval[]",
                _ => throw new Exception("unknown npgsql type"),
            }
            : @this.ToOriginalType() switch
            {
                var t when t == typeof(bool) => "boolean",
                var t when t == typeof(int) => "integer",
                var t when t == typeof(short) => "smallint",
                var t when t == typeof(long) => "bigint",
                var t when t == typeof(float) => "real",
                var t when t == typeof(double) => "double precision",
                var t when t == typeof(decimal) => "numeric",
                var t when t == typeof(string) =>"text",
                var t when t == typeof(Guid) => "uuid",
                var t when t == typeof(DateTime) => "timestamp",
                var t when t == typeof(TimeSpan) => "interval",
                _ => throw new Exception("unknown npgsql type"),
            };
    /// <summary>
    /// Loads the reader's current result set into a new table; DataTable.Load leaves the reader at
    /// the next result set, if there is one.
    /// </summary>
    public static DataTable GetDataTable(this IDataReader reader, LoadOption option = LoadOption.PreserveChanges)
    {
        var dataTable = new DataTable();
        dataTable.Load(reader, option);
        return dataTable;
    }

    /// <summary>
    /// With closeReader set, the reader is disposed after the rows are read, even when reading
    /// fails; otherwise it stays open for further result sets.
    /// </summary>
    public static async Task<T?[]> GetArray<T>(this Task<NpgsqlDataReader> async, CancellationToken cancel = default,
        bool closeReader = true)
    {
        if (!closeReader) return await (await async).GetArray<T>(cancel);
        var reader = await async;

        try
        {
            return await reader.GetArray<T>(cancel);
        }
        finally
        {
            if (reader is not null)
                await reader.DisposeAsync();
        }
    }

    /// <summary>
    /// Reads the current result set into an array, then moves to the next result set so a later
    /// call reads the following one, as with the cursors from ExecuteFuncReader. A listed type is
    /// read from column 0 of each row, with DBNull becoming default; any other type gets a new
    /// instance per row with the matching columns copied by name.
    /// </summary>
    public static async Task<T?[]> GetArray<T>(this NpgsqlDataReader reader, CancellationToken cancel = default)
    {
        var elType = typeof(T);
        var result = new List<T?>();

        if (ReaderTypes.Contains(elType))
        {
            while (await reader.ReadAsync(cancel))
            {
                var read = reader.GetValue(0);
                result.Add(read is DBNull ? default : read.AsType<T>());
            }
        }
        else
        {
            // Pairs every column with each property of T whose name AsEquals the column name,
            // once, before any row is read. Columns with no matching property are ignored, and
            // properties without a column keep their initial value.
            var cols = Enumerable.Range(0, reader.FieldCount)
                .Select(index => new { index, name = reader.GetName(index) })
                .SelectMany(v => elType.GetProperties(),
                    (v, prop) => new { v, prop })
                .Where(v => v.prop.Name.AsEquals(v.v.name))
                .Select(v => new { v.v.index, v.prop })
                .ToArray();
            while (await reader.ReadAsync(cancel))
            {
                var item = Activator.CreateInstance<T>();
                foreach (var t in cols)
                {
                    var read = reader.GetValue(t.index);
                    t.prop.SetValue(item, read is DBNull ? null : read);
                }

                result.Add(item);
            }
        }

        // Advancing skips whatever remains of the current set; the bool result is ignored, so
        // reading the last set also works.
        await reader.NextResultAsync(cancel);
        return result.ToArray();
    }

    /// <summary>
    /// With closeReader set, the reader is disposed after the first row is read, even when reading
    /// fails.
    /// </summary>
    public static async Task<T?> GetFirst<T>(this Task<NpgsqlDataReader> async, CancellationToken cancel = default,
        bool closeReader = true)
    {
        if (!closeReader) return await (await async).GetFirst<T>(cancel);
        var reader = await async;

        try
        {
            return await reader.GetFirst<T>(cancel);
        }
        finally
        {
            if (reader is not null)
                await reader.DisposeAsync();
        }
    }

    /// <summary>
    /// Reads at most one row of the current result set and returns default when there is none. Rows
    /// after the first are skipped when the reader moves to the next result set.
    /// </summary>
    public static async Task<T?> GetFirst<T>(this NpgsqlDataReader reader, CancellationToken cancel = default)
    {
        var elType = typeof(T);
        var result = default(T);

        if (ReaderTypes.Contains(elType))
        {
            if (await reader.ReadAsync(cancel))
            {
                var read = reader.GetValue(0);
                result = read is DBNull
                    ? default
                    : read.AsType<T>();
            }
        }
        else
        {
            var cols = Enumerable.Range(0, reader.FieldCount)
                .Select(index => new { index, name = reader.GetName(index) })
                .SelectMany(v => elType.GetProperties(),
                    (v, prop) => new { v, prop })
                .Where(v => v.prop.Name.AsEquals(v.v.name))
                .Select(v => new { v.v.index, v.prop })
                .ToArray();

            
            if (await reader.ReadAsync(cancel))
            {
                result = Activator.CreateInstance<T>();
                foreach (var t in cols)
                {
                    var read = reader.GetValue(t.index);
                    t.prop.SetValue(result, read is DBNull ? null : read);
                }
            }
        }


        await reader.NextResultAsync(cancel);
        return result;
    }

    /// <summary>
    /// Yields rows lazily as they are enumerated, mapped as in GetArray. The move to the next
    /// result set happens only after enumeration runs to the end; stopping early leaves the reader
    /// in the current set.
    /// </summary>
    public static IEnumerable<T?> GetEnumerable<T>(this NpgsqlDataReader reader, CancellationToken cancel = default)
    {
        var elType = typeof(T);

        if (ReaderTypes.Contains(elType))
        {
            while (reader.Read())
            {
                var read = reader.GetValue(0);
                yield return read is DBNull ? default : read.AsType<T>();
            }
        }
        else
        {
            var cols = Enumerable.Range(0, reader.FieldCount)
                .Select(index => new { index, name = reader.GetName(index) })
                .SelectMany(v => elType.GetProperties(),
                    (v, prop) => new { v, prop })
                .Where(v => v.prop.Name.AsEquals(v.v.name))
                .Select(v => new { v.v.index, v.prop })
                .ToArray();
            
            while (reader.Read())
            {
                var result = Activator.CreateInstance<T>();
                foreach (var t in cols)
                {
                    var read = reader.GetValue(t.index);
                    t.prop.SetValue(result, read is DBNull ? null : read);
                }

                yield return result;
            }
        }


        reader.NextResult();
    }

    /// <summary>
    /// Loads the whole current result set but returns only its first row as column-to-value pairs,
    /// or null when there are no rows. Keys are the column captions, which default to the column
    /// names. DBNull values are kept as DBNull.
    /// </summary>
    public static Dictionary<string, object>? GetDict(this IDataReader reader,
        LoadOption option = LoadOption.PreserveChanges)
    {
        var dataTable = new DataTable();
        dataTable.Load(reader, option);
        if (dataTable.Rows.Count == 0) return default;
        var result = new Dictionary<string, object>();

        foreach (DataColumn column in dataTable.Columns)
        {
            result[column.Caption] = dataTable.Rows[0][column];
        }

        return result;
    }

    /// <summary>
    /// Reads one row into a dictionary keyed by column name, with DBNull turned into null. With no
    /// row, the dictionary comes back empty rather than null. A repeated column name keeps the last
    /// value: select 1 as a, 2 as a gives a = 2. With useNextResult set, the reader then moves to
    /// the next result set.
    /// </summary>
    public static async Task<Dictionary<string, object?>> GetDict(this NpgsqlDataReader @this,
        CancellationToken cancel = default, bool useNextResult = true)
    {
        var result = new Dictionary<string, object?>();
        var schemas = await @this.GetColumnSchemaAsync(cancel);
        var read = await @this.ReadAsync(cancel);

        for (var i = 0; read && i < @this.FieldCount; i++)
            result[schemas[i].ColumnName] = @this.GetValue(i) is DBNull ? null : @this.GetValue(i);

        if (useNextResult) await @this.NextResultAsync(cancel);
        return result;
    }

    /// <summary>
    /// Yields one dictionary per row, lazily, with the same keys and null handling as GetDict. The
    /// move to the next result set runs only when enumeration completes.
    /// </summary>
    public static IEnumerable<Dictionary<string, object?>> GetDictEnumerable(this NpgsqlDataReader @this,
        bool useNextResult = true)
    {
        while (@this.Read())
        {
            var result = new Dictionary<string, object?>();

            for (var i = 0; i < @this.FieldCount; i++)
                result[@this.GetColumnSchema()[i].ColumnName] = @this.GetValue(i) is DBNull ? null : @this.GetValue(i);

            yield return result;
        }

        if (useNextResult) @this.NextResult();
    }
}
