// Stand-in for NhbBusiness, the NHibernate business layer that the notifications library builds on
// and that is published nowhere. It holds only the members that the library uses, written from its
// callers, and hands the real work to NHibernate.
using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Cfg;

namespace NhbBusiness
{
    [Serializable()]
    public abstract class BaseObject
    {
    }

    /// <summary>
    /// Marks the identifier property of a business object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IdentifierAttribute : Attribute
    {
    }

    public enum SaveAction
    {
        Insert,
        Update
    }

    /// <summary>
    /// A session and its open transaction, shared by every manager built from it.
    /// </summary>
    public class TransactionContext
    {
        private static readonly Dictionary<string, ISessionFactory> factories = new Dictionary<string, ISessionFactory>();

        internal ISession Session;
        internal ITransaction Transaction;

        /// <summary>
        /// Builds once per assembly name a session factory from the program's hibernate-configuration
        /// section and the mappings embedded in that assembly, and opens a session from it.
        /// </summary>
        internal static ISession OpenSession(string assemblyName)
        {
            ISessionFactory factory;
            lock (factories)
            {
                if (!factories.TryGetValue(assemblyName, out factory))
                {
                    factory = new Configuration().Configure().AddAssembly(assemblyName).BuildSessionFactory();
                    factories.Add(assemblyName, factory);
                }
            }
            return factory.OpenSession();
        }
    }

    namespace Interfaces
    {
        public interface IBaseManager
        {
            TransactionContext TransactionContext { get; }
        }
    }

    /// <summary>
    /// Saves business objects of type T in the session of its transaction context.
    /// </summary>
    public abstract class BaseManager<T> : Interfaces.IBaseManager where T : BaseObject
    {
        private readonly TransactionContext transactionContext;

        protected BaseManager(string assemblyName) : this(assemblyName, new TransactionContext()) { }

        protected BaseManager(string assemblyName, TransactionContext transactionContext)
        {
            this.transactionContext = transactionContext;
            if (transactionContext.Session == null)
                transactionContext.Session = TransactionContext.OpenSession(assemblyName);
        }

        protected BaseManager(Interfaces.IBaseManager man)
        {
            this.transactionContext = man.TransactionContext;
        }

        public TransactionContext TransactionContext
        {
            get { return this.transactionContext; }
        }

        public void BeginTrans()
        {
            this.transactionContext.Transaction = this.transactionContext.Session.BeginTransaction();
        }

        /// <summary>
        /// Runs ValidateCore, then saves the object in the session. A rejected object throws.
        /// </summary>
        public void Save(T objectToBeSaved)
        {
            ISession session = this.transactionContext.Session;
            SaveAction action = session.Contains(objectToBeSaved) ? SaveAction.Update : SaveAction.Insert;
            if (!ValidateCore(objectToBeSaved, action))
                throw new InvalidOperationException(typeof(T).Name + " was rejected by " + GetType().Name + ".");
            session.SaveOrUpdate(objectToBeSaved);
        }

        public void Commit()
        {
            this.transactionContext.Transaction.Commit();
            this.transactionContext.Transaction = null;
        }

        /// <summary>
        /// Rolls back the open transaction and drops what the session held; does nothing when none
        /// is open.
        /// </summary>
        public void Rollback()
        {
            if (this.transactionContext.Transaction == null)
                return;
            this.transactionContext.Transaction.Rollback();
            this.transactionContext.Transaction = null;
            this.transactionContext.Session.Clear();
        }

        protected abstract bool ValidateCore(T objectToBeSaved, SaveAction action);
    }

    /// <summary>
    /// NHibernate driver for Mono's Mono.Data.Sqlite: NHibernate's own SQLite driver fails under Mono.
    /// Name it as connection.driver_class in the hibernate-configuration section.
    /// </summary>
    public class MonoSqliteDriver : NHibernate.Driver.ReflectionBasedDriver
    {
        public MonoSqliteDriver()
            : base("Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756",
                   "Mono.Data.Sqlite.SqliteConnection", "Mono.Data.Sqlite.SqliteCommand")
        {
        }

        public override bool UseNamedPrefixInSql
        {
            get { return true; }
        }

        public override bool UseNamedPrefixInParameter
        {
            get { return true; }
        }

        public override string NamedPrefix
        {
            get { return "@"; }
        }

        public override bool SupportsMultipleOpenReaders
        {
            get { return false; }
        }
    }
}
