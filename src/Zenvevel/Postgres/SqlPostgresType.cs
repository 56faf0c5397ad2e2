using System.Net;
using System.Net.NetworkInformation;

namespace Zenvevel.Postgres;

/// <summary>
/// A property structure for the data required to implement the <see cref="Entities.IDataEntity"/> record from a PostgreSQL source table.
/// </summary>
public class SqlPostgresType
{
	/// <summary>
	/// Entries here are only expanded, never used themselves. SqlKey and the IsNullable and IsArray
	/// flags are set only on the copies made by SharpArray and SqlArray.
	/// </summary>
	private static readonly SqlPostgresType[] Enum =
	[
		new ( ) { SharpKey = "Guid", SqlTypes = [ "uuid" ], Type = typeof ( Guid ) },

		new ( ) { SharpKey = "short", SqlTypes = [ "smallint", "int2" ], Type = typeof ( short ) },
		new ( ) { SharpKey = "int", SqlTypes = [ "integer", "int", "int4" ], Type = typeof ( int ) },
		new ( ) { SharpKey = "long", SqlTypes = [ "bigint", "int8" ], Type = typeof ( long ) },
		new ( ) { SharpKey = "uint", SqlTypes = [ "oid", "xid", "cid" ], Type = typeof ( uint ) },
		new ( ) { SharpKey = "uint[]", MatchNullable = false, MatchArray = false, SqlTypes = [ "oidvector" ], Type = typeof ( uint[] ) },

		new ( ) { SharpKey = "float", SqlTypes = [ "real", "float4" ], Type = typeof ( float ) },
		new ( ) { SharpKey = "double", SqlTypes = [ "float", "double precision", "float8" ], Type = typeof ( double ) },
		new ( ) { SharpKey = "decimal", SqlTypes = [ "numeric", "money" ], Type = typeof ( decimal ) },

		new ( ) { SharpKey = "bool", SqlTypes = [ "boolean", "bool" ], Type = typeof ( bool ) },

		new ( ) { SharpKey = "DateTime", SqlTypes = [ "timestamp", "date" ], Type = typeof ( DateTime ) },
		new ( ) { SharpKey = "TimeSpan", SqlTypes = [ "time", "interval" ], Type = typeof ( TimeSpan ) },

		new ( ) { SharpKey = "string", MatchNullable = false, SqlTypes = [ "text", "varchar", "character", "citext", "json", "jsonb", "xml", "name" ], Type = typeof ( string ) },
		new ( ) { SharpKey = "byte[]", MatchNullable = false, MatchArray = false, SqlTypes = [ "bytea" ], Type = typeof ( byte[] ) },

		new ( ) { SharpKey = "Dictionary<string, string>", MatchNullable = false, MatchArray = false, SqlTypes = [ "hstore" ], Type = typeof ( Dictionary<string, string> ) },

		new ( ) { SharpKey = "IPAddress", MatchNullable = false, MatchArray = true, SqlTypes = [ "inet" ], Type = typeof ( IPAddress ) },
		new ( ) { SharpKey = "PhysicalAddress", MatchNullable = false, MatchArray = true, SqlTypes = [ "macaddr" ], Type = typeof ( PhysicalAddress ) },
	];

	/// <summary>
	/// The name of the equivalent of this Sql type in .NET. 
	/// </summary>
	public required string SharpKey { get; init; }
	/// <summary>
	/// The name of the equivalent of this Sql type in .NET extended to include nullability and  array type. 
	/// </summary>
	public string SharpName => SharpKey + (IsNullable ? "?" : "") + (IsArray ? "[]" : "");

	/// <summary>
	/// The name of the equivalent of the Sql type name in .NET extended to include array type. 
	/// </summary>
	public string SqlName => SqlKey + (IsArray ? "[]" : "");

	/// <summary>
	/// True when this Sql type is nullable in the source table.
	/// </summary>
	public bool IsNullable { get; init; }
	/// <summary>
	/// True when this Sql type is an array in the source table. 
	/// </summary>
	public bool IsArray { get; init; }

	/// <summary>
	/// The interoperable types from the source table.
	/// </summary>
	public required string[] SqlTypes { get; init; }
	/// <summary>
	/// The current type from SqlTypes the source table type name must match.
	/// </summary>
	public string SqlKey { get; init; } = null!;
	/// <summary>
	/// The .net type. 
	/// </summary>
	public Type Type { get; init; } = null!;

	/// <summary>
	/// Statically enumerates the equivalent sharp types corresponding to pre-defined Sql types. 
	/// </summary>
	/// <remarks>
	/// Includes both nullable and arrays. 
	/// </remarks>
	public static IEnumerable<SqlPostgresType> SharpEnum => Enum.SelectMany ( v => v.SharpArray );

	/// <summary>
	/// Statically enumerates all pre-defined Sql table types. 
	/// </summary>
	/// <remarks>
	/// Includes both nullable and arrays. 
	/// </remarks>
	public static IEnumerable<SqlPostgresType> SqlEnum => Enum.SelectMany ( v => v.SqlArray );

	/// <summary>
	/// Generates an array of the sharp type current instance corresponding to the Sql type.
	/// </summary>
	/// <remarks>
	/// Includes both nullable and arrays. 
	/// </remarks>
	private IEnumerable<SqlPostgresType> SharpArray
	{
		// Yields the base type, then nullable, array and nullable array forms as MatchNullable and
		// MatchArray allow, all keyed by the first alias. E.g. int gives int, int?, int[] and
		// int?[], while string gives string and string[].
		get
		{
			// No table entry sets IsNullable, so this copy is always non-nullable.
			yield return new ( ) { SharpKey = SharpKey, SqlKey = SqlTypes[ 0 ], SqlTypes = SqlTypes, MatchArray = MatchArray, MatchNullable = MatchNullable, IsNullable = IsNullable, Type = Type };

			if ( MatchNullable )
			{
				yield return new ( ) { SharpKey = SharpKey, SqlKey = SqlTypes[ 0 ], SqlTypes = SqlTypes, MatchArray = MatchArray, MatchNullable = MatchNullable, IsNullable = true, Type = Type };
			}

			if ( MatchArray )
			{
				yield return new ( ) { SharpKey = SharpKey, SqlKey = SqlTypes[ 0 ], SqlTypes = SqlTypes, MatchArray = MatchArray, MatchNullable = MatchNullable, IsArray = true, Type = Type };
			}

			if ( MatchNullable && MatchArray )
			{
				yield return new ( ) { SharpKey = SharpKey, SqlKey = SqlTypes[ 0 ], SqlTypes = SqlTypes, MatchArray = MatchArray, MatchNullable = MatchNullable, IsNullable = true, IsArray = true, Type = Type };
			}
		}
	}

	/// <summary>
	/// Generates an array of the Sql type current instance.
	/// </summary>
	/// <remarks>
	/// Includes both nullable and arrays. 
	/// </remarks>
	private IEnumerable<SqlPostgresType> SqlArray
	{
		// Yields one entry per alias, plus its array form when MatchArray is set, and never a
		// nullable one. Each enumeration creates new instances. ModelParserItem takes the first
		// entry with a matching SqlKey and IsArray, so "float" maps to double, while "real" and
		// "float4" map to float.
		get
		{
			// SqlKey keeps the alias as written, so an "int4" array has SqlName "int4[]" even
			// though SqlTypes[0] is "integer".
			foreach ( string match in SqlTypes )
			{
				yield return new ( ) { SharpKey = SharpKey, SqlKey = match, SqlTypes = SqlTypes, MatchArray = MatchArray, MatchNullable = MatchNullable, Type = Type };

				// With MatchArray false, as for "bytea" or "oidvector", there is no array form,
				// and a "[]" parameter finds no match.
				if ( MatchArray )
				{
					yield return new ( ) { SharpKey = SharpKey, SqlKey = match, SqlTypes = SqlTypes, MatchArray = MatchArray, MatchNullable = MatchNullable, IsArray = true, Type = Type };
				}
			}
		}
	}

	/// <summary>
	/// True when nullable variants of the table types should be matched.  
	/// </summary>
	public bool MatchNullable { get; init; } = true;
	/// <summary>
	/// True when array variants of the table types should be matched.
	/// </summary>
	public bool MatchArray { get; init; } = true;
}
