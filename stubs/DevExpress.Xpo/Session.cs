// Replacement for DevExpress XPO's Session (not served by any registry here). It keeps the data: a
// process-wide in-memory store of persistent objects by class, which stands in for the product's
// SQL Server compliance database. Keys are assigned on save, queries are LINQ to Objects over the
// stored objects, and a transaction commits its changes to the store or rolls them back. As in the
// database, a change is seen at once, also by the transaction that made it; a rollback takes back the
// objects that the transaction stored and deleted, not the changed values of objects stored before it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    public class Session : IDisposable
    {
        private static readonly object s_Lock = new object();
        private static readonly Dictionary<Type, List<object>> s_Store = new Dictionary<Type, List<object>>();
        // The last key generated for the objects of each class, as an identity column keeps it: a key is not reused.
        private static readonly Dictionary<List<object>, long> s_LastKeys = new Dictionary<List<object>, long>();

        // The stores of the other databases, by name, each as process-wide as the compliance database's.
        private static readonly Dictionary<string, Dictionary<Type, List<object>>> s_NamedStores = new Dictionary<string, Dictionary<Type, List<object>>>();

        private readonly Dictionary<Type, List<object>> m_Store;
        private readonly Dictionary<Type, XPClassInfo> m_ClassInfos = new Dictionary<Type, XPClassInfo>();
        private List<Action> m_Undo;

        /// <summary>
        /// A session on the process-wide store.
        /// </summary>
        public Session()
            : this(false)
        {
        }

        /// <summary>
        /// A session on the process-wide store, or on a store of its own (another database) that lives as long as the session.
        /// </summary>
        protected Session(bool ownStore)
        {
            m_Store = ownStore ? new Dictionary<Type, List<object>>() : s_Store;
        }

        /// <summary>
        /// A session on the process-wide store of another database, by its name, such as the snapshot database.
        /// </summary>
        protected Session(string database)
        {
            lock (s_Lock)
            {
                if (!s_NamedStores.TryGetValue(database, out m_Store))
                {
                    s_NamedStores[database] = m_Store = new Dictionary<Type, List<object>>();
                }
            }
        }

        /// <summary>
        /// Whether a transaction is open on this session.
        /// </summary>
        public bool InTransaction
        {
            get { return m_Undo != null; }
        }

        /// <summary>
        /// The stored objects of the class T and of its subclasses.
        /// </summary>
        public virtual IQueryable<T> Query<T>()
        {
            lock (s_Lock)
            {
                return m_Store.Where(p => typeof(T).IsAssignableFrom(p.Key))
                    .SelectMany(p => p.Value).Cast<T>().ToList().AsQueryable();
            }
        }

        /// <summary>
        /// The stored objects of the class and of its subclasses.
        /// </summary>
        public virtual IQueryable Query(Type classType)
        {
            lock (s_Lock)
            {
                return Queryable.AsQueryable((System.Collections.IEnumerable)typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(classType)
                    .Invoke(null, new object[] { m_Store.Where(p => classType.IsAssignableFrom(p.Key)).SelectMany(p => p.Value).ToList() }));
            }
        }

        public XPClassInfo GetClassInfo<T>()
        {
            return GetClassInfo(typeof(T));
        }

        /// <summary>
        /// The metadata of the class, one for each class in this session.
        /// </summary>
        public XPClassInfo GetClassInfo(Type classType)
        {
            XPClassInfo classInfo;
            if (!m_ClassInfos.TryGetValue(classType, out classInfo))
            {
                m_ClassInfos[classType] = classInfo = new XPClassInfo(classType);
            }
            return classInfo;
        }

        /// <summary>
        /// Whether the object is not (yet) stored.
        /// </summary>
        public bool IsNewObject(object obj)
        {
            lock (s_Lock)
            {
                List<object> objects;
                return !(m_Store.TryGetValue(obj.GetType(), out objects) && objects.Contains(obj));
            }
        }

        /// <summary>
        /// The value of the object's key.
        /// </summary>
        public object GetKeyValue(object obj)
        {
            return GetKeyMember(obj.GetType()).GetValue(obj);
        }

        /// <summary>
        /// Deletes the stored object of the class with the key, where there is one.
        /// </summary>
        public void DeleteObjectByKey<T>(object key)
        {
            object obj = GetObjectByKey(typeof(T), key);
            if (obj != null)
            {
                Delete(obj);
            }
        }

        /// <summary>
        /// Drops the objects that the session has loaded. The in-memory store hands out its own objects and the
        /// session keeps none apart, so there is nothing to drop.
        /// </summary>
        public void DropIdentityMap()
        {
        }

        /// <summary>
        /// The stored objects of the class, and of its subclasses, that meet the condition.
        /// </summary>
        public ICollection GetObjects(XPClassInfo classInfo, CriteriaOperator criteria)
        {
            return Query(classInfo.ClassType).Cast<object>().Where(o => criteria == null || criteria.Fit(o)).ToList();
        }

        public T GetObjectByKey<T>(object key)
        {
            return (T)GetObjectByKey(typeof(T), key);
        }

        public object GetObjectByKey(Type classType, object key)
        {
            XPMemberInfo keyMember = GetKeyMember(classType);
            lock (s_Lock)
            {
                IEnumerable<object> objects = m_Store.Where(p => classType.IsAssignableFrom(p.Key)).SelectMany(p => p.Value);
                if (!objects.Any())
                {
                    return null;
                }
                object wanted = Convert.ChangeType(key, keyMember.MemberType);
                return objects.FirstOrDefault(o => Equals(Convert.ChangeType(keyMember.GetValue(o), keyMember.MemberType), wanted));
            }
        }

        /// <summary>
        /// Stores the object, or its changes, assigning its key where the key is generated.
        /// </summary>
        public virtual void Save(object obj)
        {
            lock (s_Lock)
            {
                List<object> objects;
                if (!m_Store.TryGetValue(obj.GetType(), out objects))
                {
                    m_Store[obj.GetType()] = objects = new List<object>();
                }
                if (objects.Contains(obj))
                {
                    return;
                }
                // A class without a key (such as the snapshot table of a model that has none) is stored as it is.
                XPMemberInfo keyMember = GetClassInfo(obj.GetType()).KeyProperty;
                if (keyMember != null && ((KeyAttribute)keyMember.FindAttributeInfo(typeof(KeyAttribute))).AutoGenerate && Convert.ToInt64(keyMember.GetValue(obj)) == 0)
                {
                    long last;
                    s_LastKeys.TryGetValue(objects, out last);
                    long next = Math.Max(last, objects.Select(o => Convert.ToInt64(keyMember.GetValue(o))).DefaultIfEmpty(0).Max()) + 1;
                    s_LastKeys[objects] = next;
                    keyMember.SetValue(obj, Convert.ChangeType(next, keyMember.MemberType));
                }
                objects.Add(obj);
                Undo(() => objects.Remove(obj));
            }
        }

        public virtual void Delete(object obj)
        {
            lock (s_Lock)
            {
                List<object> objects;
                if (m_Store.TryGetValue(obj.GetType(), out objects) && objects.Remove(obj))
                {
                    Undo(() => objects.Add(obj));
                }
            }
        }

        /// <summary>
        /// Drops the objects that the session has loaded. The in-memory store hands out its own objects and the
        /// session keeps none apart, so there is nothing to drop.
        /// </summary>
        public void Clear()
        {
        }

        public void BeginTransaction()
        {
            m_Undo = new List<Action>();
        }

        public void CommitTransaction()
        {
            m_Undo = null;
        }

        /// <summary>
        /// Begins a transaction that <see cref="ExplicitCommitTransaction"/> commits.
        /// </summary>
        public void ExplicitBeginTransaction()
        {
            BeginTransaction();
        }

        public void ExplicitCommitTransaction()
        {
            CommitTransaction();
        }

        /// <summary>
        /// Rolls back the open transaction, where one is open.
        /// </summary>
        public void ExplicitRollbackTransaction()
        {
            if (InTransaction)
            {
                RollbackTransaction();
            }
        }

        public void RollbackTransaction()
        {
            List<Action> undo = m_Undo;
            m_Undo = null;
            lock (s_Lock)
            {
                undo.Reverse();
                undo.ForEach(a => a());
            }
        }

        /// <summary>
        /// Runs a stored procedure; its output parameters take the values that it sets. The in-memory
        /// store holds no procedures: a session over a database with procedures overrides this.
        /// </summary>
        public virtual object ExecuteSprocParametrized(string sprocName, params DevExpress.Xpo.DB.SprocParameter[] parameters)
        {
            throw new NotSupportedException(sprocName);
        }

        /// <summary>
        /// Runs a stored procedure with the parameters' values. The in-memory store holds no procedures: a
        /// session over a database with procedures overrides this.
        /// </summary>
        public virtual SelectedData ExecuteSproc(string sprocName, params OperandValue[] parameters)
        {
            throw new NotSupportedException(sprocName);
        }

        public virtual void Dispose()
        {
            if (m_Undo != null)
            {
                RollbackTransaction();
            }
        }

        private void Undo(Action undo)
        {
            if (m_Undo != null)
            {
                m_Undo.Add(undo);
            }
        }

        /// <summary>
        /// The key member of the class, as its class info keeps it; a class without one throws.
        /// </summary>
        protected XPMemberInfo GetKeyMember(Type classType)
        {
            XPMemberInfo keyMember = GetClassInfo(classType).KeyProperty;
            if (keyMember == null)
            {
                throw new InvalidOperationException(classType.Name + " has no key property.");
            }
            return keyMember;
        }
    }
}
