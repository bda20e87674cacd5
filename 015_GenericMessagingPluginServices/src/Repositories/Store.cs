using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace GenericMessagingPlugin.Services.Repositories
{
    /// <summary>
    /// A table of the plug-in's data: a list of items kept in one XML file in the plug-in's data folder, read at
    /// each call so every process of the plug-in sees the same table.
    /// </summary>
    public class Store<T>
    {
        private static readonly object _lock = new object();
        private readonly string _path;

        public Store(string name)
        {
            _path = Path.Combine(Path.GetDirectoryName(Messages.LocalMessageRespository.GetPathToMessageFiles()), "Store", name + ".xml");
        }

        public List<T> Read()
        {
            lock (_lock)
            {
                if (!File.Exists(_path))
                    return new List<T>();
                using (var file = File.OpenRead(_path))
                    return (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(file);
            }
        }

        /// <summary>Changes the table and saves it; gives what the change gives.</summary>
        public TResult Update<TResult>(Func<List<T>, TResult> change)
        {
            lock (_lock)
            {
                var items = Read();
                var result = change(items);
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                using (var file = File.Create(_path))
                    new XmlSerializer(typeof(List<T>)).Serialize(file, items);
                return result;
            }
        }

        /// <summary>Puts the item in the place of the items it replaces; true.</summary>
        public bool Put(T item, Predicate<T> replaces)
        {
            return Update(items =>
            {
                items.RemoveAll(replaces);
                items.Add(item);
                return true;
            });
        }

        /// <summary>Removes the matching items; true when there were any.</summary>
        public bool Remove(Predicate<T> match)
        {
            return Update(items => items.RemoveAll(match) > 0);
        }
    }
}
