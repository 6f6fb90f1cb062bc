/*
 * Holds the x-ray request fields of a patient visit as plain string columns in the xrayform table.
 */
using SQLite;
using SQLiteNetExtensions;
using SQLiteNetExtensions.Attributes;

namespace JalteNia.DataModels.Models.FormModels
{
    [Table("xrayform")]
    public class XrayForm : BaseFormModelProperties
    {
        public string LNMP { get; set; }
        public string FormType { get; set; }
        public string HealthFacility { get; set; }
        public string WardOp { get; set; }
        public string MOInCharge { get; set; }
        public string PrevXRays { get; set; }
        public string XRayRequested { get; set; }
        public string History { get; set; }
        public string HistOfMineWork { get; set; }
        public string HistOfMineWorkOther { get; set; }

        /// <summary>
        /// Must hold the Id of the parent PatientVisitForm. That form's one-to-one XrayForm
        /// relation finds this row through this key.
        /// </summary>
        [ForeignKey(typeof(PatientVisitForm))]
        public int PatientVisitFormId { get; set; }

    }
}
