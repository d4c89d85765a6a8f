// Replacement for DevExpress XPO's Session (not served by any registry here). It keeps the data: a
// process-wide in-memory store of persistent objects by class, which stands in for the product's
// SQL Server compliance database. Keys are assigned on save, queries are LINQ to Objects over the
// stored objects, and a transaction commits its changes to the store or rolls them back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DevExpress.Xpo
{
    public class Session : IDisposable
    {
        private static readonly object s_Lock = new object();
        private static readonly Dictionary<Type, List<object>> s_Store = new Dictionary<Type, List<object>>();

        private List<Action> m_Pending;

        /// <summary>
        /// Whether a transaction is open on this session.
        /// </summary>
        public bool InTransaction
        {
            get { return m_Pending != null; }
        }

        /// <summary>
        /// The stored objects of the class T and of its subclasses, with the changes of this
        /// session's open transaction not yet among them.
        /// </summary>
        public virtual IQueryable<T> Query<T>()
        {
            lock (s_Lock)
            {
                return s_Store.Where(p => typeof(T).IsAssignableFrom(p.Key))
                    .SelectMany(p => p.Value).Cast<T>().ToList().AsQueryable();
            }
        }

        public T GetObjectByKey<T>(object key)
        {
            return (T)GetObjectByKey(typeof(T), key);
        }

        public object GetObjectByKey(Type classType, object key)
        {
            PropertyInfo keyProperty = GetKeyProperty(classType);
            lock (s_Lock)
            {
                return s_Store.Where(p => classType.IsAssignableFrom(p.Key)).SelectMany(p => p.Value)
                    .FirstOrDefault(o => Equals(Convert.ChangeType(keyProperty.GetValue(o), keyProperty.PropertyType), Convert.ChangeType(key, keyProperty.PropertyType)));
            }
        }

        /// <summary>
        /// Stores the object, or its changes, assigning its key where the key is generated.
        /// </summary>
        public virtual void Save(object obj)
        {
            Run(() =>
            {
                List<object> objects;
                if (!s_Store.TryGetValue(obj.GetType(), out objects))
                {
                    s_Store[obj.GetType()] = objects = new List<object>();
                }
                if (objects.Contains(obj))
                {
                    return;
                }
                PropertyInfo keyProperty = GetKeyProperty(obj.GetType());
                if (keyProperty.GetCustomAttribute<KeyAttribute>().AutoGenerate && Convert.ToInt64(keyProperty.GetValue(obj)) == 0)
                {
                    long next = objects.Select(o => Convert.ToInt64(keyProperty.GetValue(o))).DefaultIfEmpty(0).Max() + 1;
                    keyProperty.SetValue(obj, Convert.ChangeType(next, keyProperty.PropertyType));
                }
                objects.Add(obj);
            });
        }

        public virtual void Delete(object obj)
        {
            Run(() =>
            {
                List<object> objects;
                if (s_Store.TryGetValue(obj.GetType(), out objects))
                {
                    objects.Remove(obj);
                }
            });
        }

        public void BeginTransaction()
        {
            m_Pending = new List<Action>();
        }

        public void CommitTransaction()
        {
            List<Action> pending = m_Pending;
            m_Pending = null;
            lock (s_Lock)
            {
                pending.ForEach(a => a());
            }
        }

        public void RollbackTransaction()
        {
            m_Pending = null;
        }

        public virtual void Dispose()
        {
            m_Pending = null;
        }

        private void Run(Action change)
        {
            if (m_Pending != null)
            {
                m_Pending.Add(change);
                return;
            }
            lock (s_Lock)
            {
                change();
            }
        }

        private static PropertyInfo GetKeyProperty(Type classType)
        {
            PropertyInfo keyProperty = classType.GetProperties().FirstOrDefault(p => p.IsDefined(typeof(KeyAttribute), true));
            if (keyProperty == null)
            {
                throw new InvalidOperationException(classType.Name + " has no key property.");
            }
            return keyProperty;
        }
    }
}
