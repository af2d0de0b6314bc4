// Stand-in for the Parse SDK: ParseObject (fields by key, saved into the in-process store of
// ParseStore.cs), the class and field name attributes, ParseACL and ParseFile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Parse
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ParseClassNameAttribute : Attribute
    {
        public ParseClassNameAttribute(string className) { ClassName = className; }
        public string ClassName { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class ParseFieldNameAttribute : Attribute
    {
        public ParseFieldNameAttribute(string fieldName) { FieldName = fieldName; }
        public string FieldName { get; private set; }
    }

    /// <summary>
    /// A client copy of a server object. Changed keys are remembered, and a save sends only those
    /// (every key the first time), after saving the new or changed objects it holds.
    /// </summary>
    public class ParseObject
    {
        internal readonly Dictionary<string, object> data = new Dictionary<string, object>();
        internal readonly HashSet<string> dirty = new HashSet<string>();
        internal readonly string ClassName;

        /// <summary>For [ParseClassName] subclasses (and ParseUser): the class name comes from the type.</summary>
        protected ParseObject() { ClassName = ParseStore.ClassNameOf(GetType()); }

        public ParseObject(string className) { ClassName = className; }

        /// <summary>Given by the server on the first save.</summary>
        public string ObjectId { get; internal set; }

        public object this[string key]
        {
            get { return data[key]; }
            set { data[key] = value; dirty.Add(key); }
        }

        public bool ContainsKey(string key)
        {
            return data.ContainsKey(key);
        }

        public T Get<T>(string key)
        {
            return ParseStore.Convert<T>(this[key]);
        }

        public ParseACL ACL
        {
            get { object acl; return data.TryGetValue("ACL", out acl) ? acl as ParseACL : null; }
            set { this["ACL"] = value; }
        }

        /// <summary>Reads the field of a C# property, stored under its [ParseFieldName] key; absent gives default(T).</summary>
        protected T GetProperty<T>([CallerMemberName] string propertyName = null)
        {
            object value;
            return data.TryGetValue(ParseStore.FieldName(GetType(), propertyName), out value) ? ParseStore.Convert<T>(value) : default(T);
        }

        protected void SetProperty<T>(T value, [CallerMemberName] string propertyName = null)
        {
            this[ParseStore.FieldName(GetType(), propertyName)] = value;
        }

        public Task SaveAsync()
        {
            return ParseStore.Run(() => ParseStore.Save(this));
        }

        /// <summary>Makes T the type objects of its [ParseClassName] class come back as (found on its own too).</summary>
        public static void RegisterSubclass<T>() where T : ParseObject, new()
        {
            ParseStore.Register(typeof(T));
        }

        public static ParseQuery<ParseObject> GetQuery(string className)
        {
            return new ParseQuery<ParseObject>(className);
        }
    }

    /// <summary>Who may read and write an object. Kept with the object; the stand-in's server does not enforce it.</summary>
    public class ParseACL
    {
        readonly string ownerId;

        public ParseACL(ParseUser owner) { ownerId = owner != null ? owner.ObjectId : null; }

        internal ParseACL(string ownerId) { this.ownerId = ownerId; }

        internal string OwnerId { get { return ownerId; } }

        internal ParseACL(ParseACL other)
        {
            ownerId = other.ownerId;
            PublicReadAccess = other.PublicReadAccess;
            PublicWriteAccess = other.PublicWriteAccess;
        }

        public bool PublicReadAccess { get; set; }
        public bool PublicWriteAccess { get; set; }
    }

    /// <summary>
    /// A file the server serves. Its Url is a file:// address on this machine, so WWW reads it
    /// without a network: either the given one or, for bytes, a file written under the temp folder.
    /// </summary>
    public class ParseFile
    {
        readonly string name;
        readonly byte[] bytes;
        Uri url;

        public ParseFile(string name, byte[] data)
        {
            this.name = name;
            bytes = (byte[])data.Clone();
        }

        /// <summary>The stand-in's own: a file already at this address (e.g. file:///path/banner.png).</summary>
        public ParseFile(string name, Uri url)
        {
            this.name = name;
            this.url = url;
        }

        internal string Name { get { return name; } }

        public Uri Url
        {
            get
            {
                if (url == null)
                {
                    var folder = Path.Combine(Path.GetTempPath(), "parse-files", Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(folder);
                    var path = Path.Combine(folder, Path.GetFileName(name));
                    File.WriteAllBytes(path, bytes);
                    url = new Uri(path);
                }
                return url;
            }
        }
    }
}
