/*
 * Looks up a stored user by username and site URL while holding the shared database lock.
 */
using System.Linq;
using SQLiteNetExtensions.Extensions;
using SOMEnterprise;
using JalteNia.DataModels.Models;


namespace JalteNia.DataModels.ModelMethods
{
    public class UserMethods : BaseModelMethods<User>
    {
        public User GetByUsernameAndSite(string username, string soeURL)
        {
            lock (Dal.dbLock)
            {
                // Both values must match exactly. The first matching user is returned with its
                // children, or null if no user matches.
                return Dal
                    .Conn
                    .GetAllWithChildren<User>(x => x.Username == username && x.SOEURL == soeURL, true)
                    .FirstOrDefault();
            }
        }
    }
}
