/*
 * Parses XML by subclassing: each XmlParser reads one element from a shared XmlReader entirely
 * inside its constructor, calling virtual hooks as nodes arrive. Subclasses handle child elements
 * in OnElement, for example by building a nested parser on the same reader through GetContent or
 * ReadTagArray. That nested parser advances the reader past the child before the outer loop
 * resumes.
 */
using System.Collections.Generic;
using System.Xml;

namespace Zenvevel.Extensions.Types
{
  public class XmlParser
  {
    private readonly XmlReader _reader;

    public XmlParser(XmlReader reader)
    {
      _reader = reader;
      Tag = reader.Name;
      OnEnter(reader);
      if (reader.IsEmptyElement)
      {
        OnLeave(reader);
        return;
      }

      // The loop stops when Return has set Exit or the reader runs out, and in both cases OnLeave
      // is not called.
      while (!Exit && reader.Read())
      {
        switch (reader.NodeType)
        {
          case XmlNodeType.DocumentType:
          case XmlNodeType.Whitespace:
            continue;
          case XmlNodeType.Text:
          case XmlNodeType.CDATA:
            Content = reader.Value;
            continue;
          case XmlNodeType.EndElement:
            // An end tag that does not match Tag breaks out of the switch and goes to OnOther
            // below.
            if (reader.Name.IsNullOrWhiteSpace() || !reader.Name.AsEquals(Tag))
            {
              break;
            }
            OnLeave(reader);
            return;
          case XmlNodeType.Element:
            OnElement(reader);
            continue;
          default:
            OnOther(reader);
            continue;
        }
        OnOther(reader);
      }
    }

    protected virtual void OnElement(XmlReader reader)
    {
    }

    public string Content
    {
      get;
      set;
    }

    protected string Tag
    {
      get;
      set;
    }

    protected virtual void OnEnter(XmlReader reader)
    {
    }

    protected virtual void OnOther(XmlReader reader)
    {
    }

    protected virtual void OnLeave(XmlReader reader)
    {
    }

    protected string GetContent()
    {
      return new XmlParser(_reader).Content;
    }

    protected IEnumerable<T> ReadTagArray<T>(string name) where T : XmlParser
    {
      return new XmlArrayParser<T>(_reader, name).Items;
    }

    protected void Return()
    {
      Exit = true;
    }

    private bool Exit
    {
      get;
      set;
    }
  }

  public class XmlArrayParser<TItem> : XmlParser where TItem : XmlParser
  {
    [System.ThreadStatic]
    private static string _itemName;
    private string _name;

    /// <summary>
    /// Derived field initializers run before this base call, but the constructor body runs only
    /// after parsing. So the item name travels through a thread-static field, which OnEnter copies
    /// into _name.
    /// </summary>
    public XmlArrayParser(XmlReader reader, string itemName) : base(
      BeforeConstructor(reader, itemName))
    {
    }

    public static XmlReader BeforeConstructor(XmlReader reader, string itemName)
    {
      _itemName = itemName;
      return reader;
    }

    private readonly List<TItem> _items = new List<TItem>();

    protected override void OnEnter(XmlReader reader)
    {
      _name = _itemName;
    }

    protected override void OnElement(XmlReader reader)
    {
      if (reader.Name.AsEquals(_name))
      {
        reader.Instance<TItem>().Act(_items.Add);
      }
    }

    /// <summary>
    /// ToArray returns a new copy on every read.
    /// </summary>
    public TItem[] Items => _items.ToArray();
  }
}
