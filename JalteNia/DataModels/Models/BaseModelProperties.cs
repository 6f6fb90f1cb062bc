using SQLiteNetExtensions.Attributes;
using SOMEnterprise;

namespace JalteNia.DataModels.Models
{
    /// <summary>
    /// Base for every stored model. Id 0 means the row has not been inserted yet, and AutoIncrement
    /// assigns the Id on insert.
    /// </summary>
    public class BaseModelProperties
    {
        // ========== Important Hooks for the DB ========== //

        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; } // This is used in every model to ensure a link from the ModelX table to the ModelX object in the code.

        // ========== Other Useful Parameters ========== //

        public string SOEURL { get; set; }
    }
}
