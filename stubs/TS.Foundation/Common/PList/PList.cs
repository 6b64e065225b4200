// Stand-in for the maker's TS.Common library (outside code): reading property lists, as the program reads a
// backup's Manifest.plist and Info.plist. It hands the parsing (XML, binary and ASCII lists) on to plist-cil
// and gives the program the values as nodes.
using System;
using System.IO;
using Claunia.PropertyList;
using TS.Common.PList.Nodes;

namespace TS.Common.PList
{
    public static class PList
    {
        /// <summary>Reads the property list in <paramref name="stream"/>; throws when it is not one.</summary>
        public static PNode Load(Stream stream)
        {
            return PNode.From(PropertyListParser.Parse(stream));
        }
    }
}

namespace TS.Common.PList.Nodes
{
    /// <summary>One value of a property list.</summary>
    public class PNode
    {
        internal static PNode From(NSObject value)
        {
            switch (value)
            {
                case NSDictionary dictionary:
                    return new DictionaryNode(dictionary);
                case NSString text:
                    return new StringNode(text.Content);
                case NSDate date:
                    // plist-cil gives an XML date in local time and a binary one in UTC: both are given local.
                    return new DateNode(date.Date.ToLocalTime());
                case NSNumber number when number.GetNSNumberType() == NSNumber.BOOLEAN:
                    return new BooleanNode(number.ToBool());
                default:
                    return new PNode();
            }
        }
    }

    public class DictionaryNode : PNode
    {
        private readonly NSDictionary _dictionary;

        internal DictionaryNode(NSDictionary dictionary)
        {
            _dictionary = dictionary;
        }

        /// <summary>The value under <paramref name="key"/>; null when there is none.</summary>
        public bool TryGetValue(string key, out PNode value)
        {
            value = _dictionary.TryGetValue(key, out NSObject found) ? From(found) : null;
            return value != null;
        }
    }

    public class StringNode : PNode
    {
        internal StringNode(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class DateNode : PNode
    {
        internal DateNode(DateTime value)
        {
            Value = value;
        }

        public DateTime Value { get; }
    }

    public class BooleanNode : PNode
    {
        internal BooleanNode(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }
}
