// Replacement for the SQLiteNetExtensions package (not served by NuGet here): reads and writes objects with their related rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class SQLiteConnectionExtensions
    {
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var query = conn.Table<T>();
            var list = (filter == null ? query : query.Where(filter)).ToList();
            foreach (var element in list)
            {
                var seen = new Dictionary<string, object> { { Key(conn, element), element } };
                Fill(conn, element, recursive, seen);
            }
            return list;
        }

        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            Write(conn, element, false, recursive, new HashSet<object>());
        }

        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            Write(conn, element, true, recursive, new HashSet<object>());
        }

        static void Fill(SQLiteConnection conn, object element, bool recursive, Dictionary<string, object> seen)
        {
            var type = element.GetType();
            foreach (var (prop, rel) in Relationships(type, CascadeOperation.CascadeRead))
            {
                if (rel is ManyToOneAttribute)
                {
                    var key = ForeignKey(type, prop.PropertyType).GetValue(element);
                    var row = Equals(key, 0) ? null : conn.Find(key, conn.GetMapping(prop.PropertyType));
                    prop.SetValue(element, row == null ? null : Known(conn, row, recursive, seen));
                    continue;
                }
                var childType = rel is OneToManyAttribute ? prop.PropertyType.GetGenericArguments()[0] : prop.PropertyType;
                var map = conn.GetMapping(childType);
                var column = map.FindColumnWithPropertyName(ForeignKey(childType, type).Name).Name;
                var rows = conn.Query(map, $"select * from \"{map.TableName}\" where \"{column}\" = ?", Pk(conn, element))
                    .Select(row => Known(conn, row, recursive, seen)).ToList();
                if (rel is OneToManyAttribute)
                {
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(childType));
                    rows.ForEach(row => list.Add(row));
                    prop.SetValue(element, list);
                }
                else
                {
                    prop.SetValue(element, rows.FirstOrDefault());
                }
            }
        }

        static object Known(SQLiteConnection conn, object row, bool recursive, Dictionary<string, object> seen)
        {
            var key = Key(conn, row);
            if (seen.TryGetValue(key, out var known))
            {
                return known;
            }
            seen[key] = row;
            if (recursive)
            {
                Fill(conn, row, true, seen);
            }
            return row;
        }

        static void Write(SQLiteConnection conn, object element, bool? replace, bool recursive, HashSet<object> done)
        {
            if (!done.Add(element))
            {
                return;
            }
            var type = element.GetType();
            var relationships = Relationships(type, CascadeOperation.CascadeInsert).ToList();
            foreach (var (prop, rel) in relationships.Where(r => r.Item2 is ManyToOneAttribute))
            {
                var parent = prop.GetValue(element);
                if (parent == null)
                {
                    continue;
                }
                if (recursive)
                {
                    Write(conn, parent, null, true, done);
                }
                ForeignKey(type, prop.PropertyType).SetValue(element, Pk(conn, parent));
            }
            if (replace ?? !Equals(Pk(conn, element), 0))
            {
                conn.InsertOrReplace(element);
            }
            else
            {
                conn.Insert(element);
            }
            foreach (var (prop, rel) in relationships.Where(r => !(r.Item2 is ManyToOneAttribute)))
            {
                var value = prop.GetValue(element);
                var children = value is IEnumerable many ? many.Cast<object>() : new[] { value }.Where(v => v != null);
                foreach (var child in children.ToList())
                {
                    ForeignKey(child.GetType(), type).SetValue(child, Pk(conn, element));
                    if (recursive)
                    {
                        Write(conn, child, null, true, done);
                    }
                }
            }
        }

        static IEnumerable<(PropertyInfo, RelationshipAttribute)> Relationships(Type type, CascadeOperation operation)
        {
            return type.GetProperties()
                .Select(p => (p, p.GetCustomAttribute<RelationshipAttribute>(true)))
                .Where(r => r.Item2 != null && r.Item2.CascadeOperations.HasFlag(operation));
        }

        static PropertyInfo ForeignKey(Type owner, Type target)
        {
            return owner.GetProperties().First(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType.IsAssignableFrom(target) == true);
        }

        static object Pk(SQLiteConnection conn, object element)
        {
            return conn.GetMapping(element.GetType()).PK.GetValue(element);
        }

        static string Key(SQLiteConnection conn, object element)
        {
            return element.GetType().FullName + "#" + Pk(conn, element);
        }
    }
}
