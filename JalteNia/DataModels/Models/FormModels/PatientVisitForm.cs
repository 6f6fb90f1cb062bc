/*
 * Maps a patient visit to the patientvisitform table. The visit owns its attachments and one x-ray
 * form through relations that cascade every operation.
 */
using SQLite;
using System.Collections.Generic;
using SQLiteNetExtensions;
using SQLiteNetExtensions.Attributes;
using System.Linq;

namespace JalteNia.DataModels.Models.FormModels
{
    [Table("patientvisitform")]
    public class PatientVisitForm : BaseFormModelProperties
    {
		public PatientVisitForm() : base()
		{
			// Starts with an empty list, so a new form's Attachments is not null before any
			// children are added.
			Attachments = new List<Attachment>();
		}

		public string VisitReason { get; set; }

		public int PatientID { get; set; }

		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<Attachment> Attachments { get; set; }

        [OneToOne(CascadeOperations = CascadeOperation.All)]
        public XrayForm XrayForm { get; set; }

    }
}
