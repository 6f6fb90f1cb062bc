using System;
using System.Collections.Generic;
using SQLite;
using SQLiteNetExtensions;
using SQLiteNetExtensions.Extensions;
using JalteNia.DataModels.Models;
using JalteNia.DataModels.ModelMethods;
using SOMEnterprise;
using System.Linq;

namespace JalteNia.DataModels.ModelMethods
{
    /// <summary>
    /// Shared save, read and delete for any model. Calls on Dal.Conn take Dal.dbLock.
    /// </summary>
    public class BaseModelMethods<T> where T : BaseModelProperties, new()
    {
		public void SaveChanges(T o)
		{
			lock (Dal.dbLock) {
				// An Id of 0 was never saved, so a plain insert lets AutoIncrement assign one.
				if (o.Id == 0 || GetAllWithChildrenById(o.Id) == null)
				{
					InsertWithChildren(o);
				}
				else
				{
					InsertOrReplaceWithChildren(o);
				}
			}
		}

		/// <summary>
		/// Copies every row of T with its children between the given connections and takes no lock.
		/// Any exception stops the copy and is thrown on to the caller; rows already copied stay in
		/// the new database.
		/// </summary>
		public void UpdateDatabaseByAppend(SQLiteConnection oldDbConn, SQLiteConnection newDbConn)
		{
			//Move all records from the old database to the new one
	        try
	        {
		        // Auto-assigned Ids start at 1, so Id >= -1 matches every row.
		        var oldRecords = oldDbConn.GetAllWithChildren<T>(x => x.Id >= -1, true).ToList();
		        foreach (T rec in oldRecords)
		        {
			        if (rec.Id == 0 || newDbConn.GetAllWithChildren<T>(y => y.Id == rec.Id, true) == null)
			        {
				        newDbConn.InsertWithChildren(rec, true);
			        }
			        else
			        {
				        newDbConn.InsertOrReplaceWithChildren(rec, true);
			        }
		        }
			}
	        catch (Exception)
	        {
		        throw;
	        }
        }

		/*
		Simply delete the selected item.
		Returns the number of rows affected by the action (either fails, work or...)
		*/
		public int DeleteById(int id)
		{
			lock (Dal.dbLock)
			{
				return Dal.Conn.Delete<T>(id);
			}
		}

		/// <summary>
		/// Returns null when no row has this Id.
		/// </summary>
		public T GetById(int id)
        {
	        lock (Dal.dbLock) {
				return GetAllWithChildrenById(id).FirstOrDefault();
			}
        }

		/// <summary>
		/// Loads children recursively. Callers must hold Dal.dbLock.
		/// </summary>
		private List<T> GetAllWithChildrenById(int id)
		{
			return Dal.Conn.GetAllWithChildren<T>(x => x.Id == id, true);
		}

		private void InsertWithChildren(T o)
        {
			Dal.Conn.InsertWithChildren(o, true);
        }

		private void InsertOrReplaceWithChildren(T o)
		{
			Dal.Conn.InsertOrReplaceWithChildren(o, true);
		}
    }
}
