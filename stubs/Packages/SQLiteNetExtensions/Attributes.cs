// Replacement for the SQLiteNetExtensions package (not served by NuGet here): relationship and foreign key attributes.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4,
        All = 7
    }

    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }

    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    public class ManyToOneAttribute : RelationshipAttribute
    {
    }

    public class OneToManyAttribute : RelationshipAttribute
    {
    }

    public class OneToOneAttribute : RelationshipAttribute
    {
    }
}
