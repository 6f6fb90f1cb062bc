using System;
using System.IO;
using System.Threading;
using SQLite;
using JalteNia.DataModels.Models;
using JalteNia.DataModels.Models.FormModels;
using JalteNia.DataModels.ModelMethods;
using JalteNia.DataModels.ModelMethods.FormModelMethods;

namespace SOMEnterprise
{
    /// <summary>
    /// The app's one database: a shared connection, its locks and a query helper per table.
    /// </summary>
    public static class Dal
    {
        public static readonly object dbLock = new object();
        public static readonly SemaphoreSlim uploadLock = new SemaphoreSlim(1, 1);

        private static readonly Lazy<SQLiteConnection> conn = new Lazy<SQLiteConnection>(() =>
        {
            var c = new SQLiteConnection(Path.Combine(Device.GetDocumentsPath(), "jaltenia.db3"));
            c.CreateTable<User>();
            c.CreateTable<Setting>();
            c.CreateTable<PatientVisitForm>();
            c.CreateTable<Attachment>();
            c.CreateTable<XrayForm>();
            return c;
        });
        public static SQLiteConnection Conn { get { return conn.Value; } }

        public static UserMethods Users { get; } = new UserMethods();
        public static PatientVisitFormMethods PatientVisitForms { get; } = new PatientVisitFormMethods();
        public static AttachmentMethods Attachments { get; } = new AttachmentMethods();
        public static SettingMethods Settings { get; } = new SettingMethods();
        public static XrayFormMethods XrayForms { get; } = new XrayFormMethods();
    }
}
