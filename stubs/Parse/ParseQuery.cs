// Stand-in for the Parse SDK: ParseQuery<T> over the in-process store (equality and contained-in
// constraints; first, find and count).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseQuery<T> where T : ParseObject
    {
        readonly string className;
        readonly List<Func<Dictionary<string, object>, bool>> constraints;

        public ParseQuery(string className)
        {
            this.className = className;
            constraints = new List<Func<Dictionary<string, object>, bool>>();
        }

        ParseQuery(ParseQuery<T> source, Func<Dictionary<string, object>, bool> constraint)
        {
            className = source.className;
            constraints = new List<Func<Dictionary<string, object>, bool>>(source.constraints) { constraint };
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            var wanted = ParseStore.Encode(value);
            return new ParseQuery<T>(this, row => Matches(ParseStore.Get(row, key), wanted));
        }

        public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
        {
            var wanted = values.Select(v => ParseStore.Encode(v)).ToList();
            return new ParseQuery<T>(this, row => wanted.Any(w => Matches(ParseStore.Get(row, key), w)));
        }

        public Task<T> FirstAsync()
        {
            return ParseStore.Run(() =>
            {
                var row = Rows().FirstOrDefault();
                if (row == null) throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "No results matched the query.");
                return (T)ParseStore.Materialize(className, row);
            });
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            // A Parse server returns at most 100 objects for a find with no limit set; this
            // returns every matching row of the in-process store.
            return ParseStore.Run(() => (IEnumerable<T>)Rows().Select(row => (T)ParseStore.Materialize(className, row)).ToList());
        }

        public Task<int> CountAsync()
        {
            return ParseStore.Run(() => Rows().Count());
        }

        IEnumerable<Dictionary<string, object>> Rows()
        {
            return ParseStore.Rows(className).Where(row => constraints.All(c => c(row))).ToList();
        }

        /// <summary>Stored values compare as Parse does: numbers by value, pointers by id, an array field by any element.</summary>
        internal static bool Matches(object stored, object wanted)
        {
            if (Equals(stored, wanted)) return true;
            if (stored == null || wanted == null) return false;
            if ((stored is long || stored is double) && (wanted is long || wanted is double))
                return Convert.ToDouble(stored) == Convert.ToDouble(wanted);
            if (ParseStore.IsPointer(stored) && ParseStore.IsPointer(wanted))
                return Equals(((IDictionary)stored)["objectId"], ((IDictionary)wanted)["objectId"]);
            if (stored is List<object> && !(wanted is List<object>))
                return ((List<object>)stored).Any(item => Matches(item, wanted));
            return false;
        }
    }
}
