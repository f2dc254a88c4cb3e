using LiteDB;

namespace IxveNor.Setup.Share.Models.Archive
{
    /// <summary>
    /// LiteDatabase for files that are copied, embedded or compressed once written: on closing,
    /// the transactions LiteDB keeps in "&lt;name&gt;-log.db" are written into the file itself. The
    /// checkpoint runs on a newly opened instance, because under Mono the checkpoint of the
    /// writing instance fails and leaves the log file behind.
    /// </summary>
    public class EinbettbareLiteDatabase : LiteDatabase
    {
        private readonly string pfad;

        public EinbettbareLiteDatabase(string pfad) : base(pfad)
        {
            this.pfad = pfad;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing) return;

            using (var datenbank = new LiteDatabase(pfad))
            {
                datenbank.Checkpoint();
            }
        }
    }
}
