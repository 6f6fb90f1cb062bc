/*
 * Gives every form table a set of queries that sort rows by upload state. A row with a null or
 * empty PostId is active, one with a PostId but IsUploaded false is pending, and one with a PostId
 * and IsUploaded true is completed. Every query takes Dal.dbLock around the shared Dal.Conn, and
 * each loads the matching rows with their child relations. PatientVisitFormMethods fixes the row
 * type to PatientVisitForm.
 */
using SOMEnterprise;
using JalteNia.DataModels.Models.FormModels;
using SQLiteNetExtensions.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace JalteNia.DataModels.ModelMethods.FormModelMethods
{
    public class BaseFormModelMethods<T> : BaseModelMethods<T> where T : BaseFormModelProperties, new()
    {
        public List<T> GetAllWithChildrenByPostId(string postId)
        {
            // Holding Dal.dbLock means these queries take turns on the shared connection; the true
            // argument loads child relations recursively.
            lock (Dal.dbLock)
            {
                return Dal.Conn.GetAllWithChildren<T>(x => x.PostId == postId, true).ToList();
            }
        }
        public T GetLastActive()
        {
            lock (Dal.dbLock)
            {
                // Returns the first active row the query yields, or null when there is none,
                // because T is a class.
                return Dal.Conn.GetAllWithChildren<T>(x => x.PostId == null || x.PostId == "", true).FirstOrDefault();
            }
        }
        public List<T> GetAllActive()
        {
            lock (Dal.dbLock)
            {
               return Dal.Conn.GetAllWithChildren<T>(x => x.PostId == null || x.PostId == "", true).ToList();
            }
        }
        public List<T> GetAllPendingUploads()
        {
            lock (Dal.dbLock)
            {
                // For example, PostId "" is active; PostId "p1" with IsUploaded false is pending
                // here, and once IsUploaded is true it moves to the completed list.
                return Dal.Conn.GetAllWithChildren<T>(x => x.PostId != null && x.PostId != "" && x.IsUploaded == false, true).ToList();
            }
        }

        public List<T> GetAllCompletedUploads()
        {
            lock (Dal.dbLock)
            {
                return Dal.Conn.GetAllWithChildren<T>(x => x.PostId != null && x.PostId != "" && x.IsUploaded == true, true).ToList();
            }
        }

    }


    /// <summary>
    /// Adds nothing; it binds the shared queries to PatientVisitForm rows.
    /// </summary>
    public class PatientVisitFormMethods : BaseFormModelMethods<PatientVisitForm>
    {
        
    }
}
