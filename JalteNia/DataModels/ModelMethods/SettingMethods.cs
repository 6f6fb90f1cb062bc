/*
 * Reads the stored settings row while holding the shared database lock.
 */
using SQLite;
using SQLiteNetExtensions.Extensions;
using SOMEnterprise;
using JalteNia.DataModels.Models;
using JalteNia.DataModels.ModelMethods;
using System.Linq;

namespace JalteNia.DataModels.ModelMethods
{
    public class SettingMethods : BaseModelMethods<Setting>
    {
		public Setting GetSettings()
        {
	        lock (Dal.dbLock) {
                // The filter Id >= -1 matches every row, so this returns the first row read, or
                // null when the table is empty.
                Setting setting = Dal.Conn.GetAllWithChildren<Setting>(x => x.Id >= -1, true).FirstOrDefault();
				if (setting != null)
				{
					return setting;
				}
				else
				{
					return null;
				}
			}
        }
	}
}
