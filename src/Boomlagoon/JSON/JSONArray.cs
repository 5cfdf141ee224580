/*
 * Keeps an ordered list of JSONValue items with indexed access, enumeration and serialization back
 * to JSON text. Parsing goes through JSONObject.Parse by wrapping the input as an object member.
 * The + operator builds a new array from a copy of the left side plus the right side's elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Boomlagoon.JSON
{
    public class JSONArray: IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> values = new List<JSONValue>();

        public JSONArray(){}

        /// <summary>
        /// Builds a new JSONValue from each source element into a fresh list, so adding or removing
        /// items in one array leaves the other's list unchanged.
        /// </summary>
        public JSONArray(JSONArray array)
        {
            values = new List<JSONValue>();
            foreach (JSONValue v in array.values)
            {
                values.Add(new JSONValue(v));
            }
        }

        public void Add(JSONValue value)
        {
            values.Add(value);
        }

        public JSONValue this[int index]
        {
            get
            {
                return values[index];
            }
            set
            {
                values[index] = value;
            }
        }

        public int Length
        {
            get
            {
                return values.Count;
            }
        }

        /// <summary>
        /// Each element is followed by a comma, and the final comma is then removed, so an empty
        /// array prints "[]".
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append('[');

            foreach(JSONValue value in values)
            {
                builder.Append(value.ToString());
                builder.Append(',');
            }

            if(values.Count > 0)
            {
                builder.Remove(builder.Length - 1, 1);
            }

            builder.Append(']');

            return builder.ToString();
        }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }

        public static JSONArray Parse(string jsonString)
        {
            // Input "[1,2]" becomes { "array" :[1,2]}. A failed parse yields null, which is
            // returned as is.
            JSONObject result = JSONObject.Parse("{ \"array\" :" + jsonString + "}");
            return (result == null) ? null : result.GetValue("array").Array;
        }

        public void Clear()
        {
            values.Clear();
        }

        /// <summary>
        /// An index outside 0 to Length-1 is silently ignored, whereas the indexer throws.
        /// </summary>
        public void Remove(int index)
        {
            if(index >= 0 && index < values.Count)
                values.RemoveAt(index);
        }

        public static JSONArray operator +(JSONArray lhs, JSONArray rhs)
        {
            JSONArray ret = new JSONArray(lhs);
            
            // Right-hand elements are appended directly, not rebuilt through the JSONValue
            // constructor as the left side's are.
            foreach (JSONValue v in rhs.values)
            {
                ret.Add(v);
            }
            
            return ret;
        }
    }
}
