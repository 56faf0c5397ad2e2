using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Zenvevel.Extensions.Types
{
  public class FxcDictSd : Dictionary<string, object>
  {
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

    public TR Get<TR>(string s)
    {
      return this[s].AsType<TR>();
    }

    public string GetString(string s)
    {
      return this[s].AsType<string>();
    }

    public bool GetBool(string s)
    {
      return this[s].AsType<bool>();
    }
  }

  public class FxcDictSs : Dictionary<string, string>
  {
    public new string this[string key]
    {
      get => ContainsKey(key) ? base[key] : null;
      set => base[key] = value;
    }

    public string GetString(string s)
    {
      return this[s];
    }

    public bool GetBool(string s)
    {
      return this[s]?.ToBoolean() == true;
    }

    public bool? GetNullableBool(string s)
    {
      return this[s]?.ToNullableBoolean();
    }

    public int GetInt(string s)
    {
      return this[s].ToInt();
    }

    public int? GetNullableInt(string s)
    {
      return this[s].ToNullableInt();
    }

    public double GetDouble(string s)
    {
      return this[s].ToDouble();
    }

    public double? GetNullableDouble(string s)
    {
      return this[s].ToNullableDouble();
    }

    public DateTime GetDateTime(string s)
    {
      return this[s].ToDateTime();
    }

    public DateTime? GetNullableDateTime(string s)
    {
      return this[s].ToNullableDateTime();
    }


    public Guid GetGuid(string s)
    {
      return this[s].ToGuid();
    }

    public Guid? GetNullableGuid(string s)
    {
      return this[s].ToNullableGuid();
    }
  }
}
