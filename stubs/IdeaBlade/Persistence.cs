// Stand-in for IdeaBlade DevForce's persistence layer. The remote persistence server is the
// validation server, a licence server, and is not rebuilt: every call that needs it is refused.
using IdeaBlade.Persistence.Rdb;
using IdeaBlade.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace IdeaBlade.Persistence
{
    public enum EntityQueryOp { EQ }

    public enum QueryStrategy { Normal }

    public class EntityColumn
    {
        public EntityColumn(string columnName)
        {
            ColumnName = columnName;
        }

        public string ColumnName { get; }
    }

    public class EntityList<T> : List<T>
    {
        public void ReplaceRange(IEnumerable<T> items)
        {
            Clear();
            AddRange(items);
        }
    }

    public static class PersistenceService
    {
        public static string RemoteBaseURL
        {
            get { return IdeaBladeConfig.Instance.Remoting.RemoteBaseUrl; }
        }
    }

    public class PersistenceManager
    {
        /// <summary>
        /// shouldConnect is ignored here, while DevForce connects when it is true.
        /// </summary>
        public PersistenceManager(bool shouldConnect)
        {
        }

        public void Connect()
        {
            throw Refused();
        }

        /// <summary>
        /// The query and strategy are never read, and no entities come back.
        /// </summary>
        public EntityList<T> GetEntities<T>(RdbQuery query, QueryStrategy strategy)
        {
            throw Refused();
        }

        public void SaveChanges()
        {
            throw Refused();
        }

        public void SaveChanges(IEnumerable entities)
        {
            throw Refused();
        }

        public void SaveEntitySet(Stream stream, bool includeAll)
        {
            throw Refused();
        }

        private static Exception Refused()
        {
            return new InvalidOperationException("The validation server at " + PersistenceService.RemoteBaseURL + " refused the connection.");
        }
    }
}

namespace IdeaBlade.Persistence.Rdb
{
    public class RdbQuery
    {
        /// <summary>
        /// Clauses are stored but never applied to anything.
        /// </summary>
        private readonly List<object[]> mClauses = new List<object[]>();

        public RdbQuery(Type entityType)
        {
            EntityType = entityType;
        }

        public Type EntityType { get; }

        public void AddClause(EntityColumn column, EntityQueryOp op, object value)
        {
            mClauses.Add(new object[] { column, op, value });
        }
    }
}
