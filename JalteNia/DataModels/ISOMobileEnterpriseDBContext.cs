/*
 * Groups the data-access helpers for users, patient visit forms, attachments, settings and X-ray
 * forms behind read-only properties of one context.
 */
using JalteNia.DataModels.ModelMethods;
using JalteNia.DataModels.ModelMethods.FormModelMethods;

namespace JalteNia.DataModels
{
    public interface ISOMobileEnterpriseDBContext
    {
         UserMethods Users { get; }
         PatientVisitFormMethods PatientVisitForms { get; }
         AttachmentMethods Attachments { get; }
         SettingMethods Settings { get; }
         XrayFormMethods XrayForms { get; }
    }
}
