/*
 * Maps a media attachment of a patient visit form to the attachment table. Its stored file paths
 * are moved onto the documents folder when they are read.
 */
using System;
using SQLite;
using SQLiteNetExtensions;
using SQLiteNetExtensions.Attributes;
using System.IO;
using SOMEnterprise;

namespace JalteNia.DataModels.Models.FormModels
{
    [Table("attachment")]
    public class Attachment : BaseFormModelProperties
    {
        public DateTime CaptureDateTimeUTC { get; set; }

        public string title { get; set; }

        internal string _source { get; set; }
        public string source
		{
			// Only the file name of the stored path is kept and joined to the documents folder, so
			// "/old/dir/a.jpg" reads back as "<documents>/a.jpg". The thumbnail getter works the
			// same way.
			get { return Path.Combine(Device.GetDocumentsPath(), new FileInfo(_source).Name); }
			set	{ _source = value; }
        }

        internal string _thumbnail { get; set; }
        public string thumbnail 
		{ 
			get { return Path.Combine(Device.GetDocumentsPath(), new FileInfo(_thumbnail).Name); }
			set
			{
				_thumbnail = value;
			}
		}

        public bool isVideo { get; set; }

        public bool isCompressed { get; set; }

        public bool isFromGallery { get; set; }
        
        [ForeignKey(typeof(PatientVisitForm))]
        public int PatientVisitFormId { get; set; }
    }
}
