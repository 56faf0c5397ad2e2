/*
 * Three string-keyed dictionaries whose indexers return null for a missing key instead of
 * throwing. FxcDictSo converts its stored objects through AsType, and FxcDictSs parses its stored
 * strings into bools, numbers, dates and Guids through string extension methods.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Zenvevel.Extensions.Types
{
  public class FxcDictSd : Dictionary<string, object>
  {
    /// <summary>
    /// The new modifier hides the base indexer rather than overriding it, so a missing key reads as
    /// null only through an FxcDictSd-typed reference; a Dictionary&lt;string, object&gt; reference
    /// still throws.
    /// </summary>
    public new object this[string key]
    {
      get => ContainsKey(key) ? base[key] : null;
      set => base[key] = value;
    }
  }

  public class FxcDictSo : Dictionary<string, object>
  {
    public new object this[string key]
    {
      get => ContainsKey(key) ? base[key] : null;
      set => base[key] = value;
    }

    /// <summary>
    /// A missing key reaches AsType as null, so what an absent key yields depends on AsType.
    /// </summary>
    public TR Get<TR>(string key)
    {
      return this[key].AsType<TR>();
    }

    public string GetString(string key)
    {
      return this[key].AsType<string>();
    }

    public bool GetBool(string key)
    {
      return this[key].AsType<bool>();
    }
  }

  public class FxcDictSs : Dictionary<string, string>
  {
    public new string this[string key]
    {
      get => ContainsKey(key) ? base[key] : null;
      set => base[key] = value;
    }

    public string GetString(string key)
    {
      return this[key];
    }

    public bool GetBool(string key)
    {
      // The null-conditional call makes a missing key yield false, while GetNullableBool below
      // returns null for it.
      return this[key]?.ToBoolean() == true;
    }

    public bool? GetNullableBool(string key)
    {
      return this[key]?.ToNullableBoolean();
    }

    public int GetInt(string key)
    {
      return this[key].ToInt();
    }

    public int? GetNullableInt(string key)
    {
      return this[key].ToNullableInt();
    }

    public double GetDouble(string key)
    {
      return this[key].ToDouble();
    }

    public double? GetNullableDouble(string key)
    {
      return this[key].ToNullableDouble();
    }

    public DateTime GetDateTime(string key)
    {
      return this[key].ToDateTime();
    }

    public DateTime? GetNullableDateTime(string key)
    {
      return this[key].ToNullableDateTime();
    }


    public Guid GetGuid(string key)
    {
      return this[key].ToGuid();
    }

    public Guid? GetNullableGuid(string key)
    {
      return this[key].ToNullableGuid();
    }
  }
}
