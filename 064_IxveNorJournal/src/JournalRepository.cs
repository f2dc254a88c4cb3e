/*
 * Builds one SQL batch that removes a Stapel's journal links, deletes the journals left without
 * links along with their dependent rows, and runs it in a single ExecuteNonQueryAsync call.
 * DeleteJournalLinksAsync applies the filter callback from DeleteStapelJournalAsync twice, and
 * DeleteJournalStatement then clears the dependent rows of the collected journal IDs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using IxveNor.SqlClient.Command;
using IxveNor.SqlClient.Framework;

namespace IxveNor.Journal
{
    class JournalRepository : IJournalRepository
    {
        /// <summary>
        /// Fixed e-mail folder ID; only e-mails in this folder are deleted along with their
        /// journals.
        /// </summary>
        private static readonly Guid EMailOrdnerJournalPapierkorb = Guid.Parse("5FB256E5-85BE-4299-81BD-78B936DEA81D");

        public JournalRepository(ISqlClient sqlClient)
        {
            this.SqlClient = sqlClient;
        }

        private ISqlClient SqlClient { get; }

        public Task DeleteStapelJournalAsync(string databaseName, int stapelId, int? satz, CancellationToken cancellationToken)
        {
            return DeleteJournalLinksAsync(databaseName
                , (builder, journalLinkAlias) =>
                {
                    // Filter callback: joins each link's SchluesselID to STAPELP and restricts to
                    // Blobkey SO and the given Stapel.
                    builder.InnerJoin(databaseName, "STAPELP", "so");
                    builder.AddLine($"ON so.{"STAPELP_ID"} = {journalLinkAlias}.{"SchluesselID"}");
                    builder.Where($"{journalLinkAlias}.{"Blobkey"} = {builder["SO"]}");
                    builder.AddLine("AND so.Stapel = " + builder[stapelId]);
                    // A null satz drops the Satz condition, so links for every Satz of the Stapel
                    // qualify.
                    if (satz.HasValue)
                    {
                        builder.AddLine("AND so.Satz = " + builder[satz]);
                    }
                }, cancellationToken);
        }

        private Task DeleteJournalLinksAsync(string databaseName, Action<SqlBuilder, string> addWhereStatement, CancellationToken cancellationToken)
        {
            return this.SqlClient.ExecuteNonQueryAsync(b =>
            {
                // IDs are captured before the links are deleted; afterwards the self-join could no
                // longer find journals losing their last link.
                b.AddLine("DECLARE @delJournal TABLE(JournalID uniqueidentifier)");
                b.AddLine("INSERT INTO @delJournal (JournalID)");
                b.AddLine("SELECT jl.JournalID");
                b.From(databaseName, "JOURNALLINK", "jl");
                // jl2 looks for another Link = 0 row of the same journal, and IS NULL keeps only
                // journals without one; e.g. a journal with two such links, one from this Stapel,
                // is kept and loses only that link.
                b.LeftJoin(databaseName, "JOURNALLINK", "jl2");
                b.AddLine("ON jl.JournalID = jl2.JournalID");
                b.AddLine("AND jl.JOURNALLINK_ID <> jl2.JOURNALLINK_ID");
                b.AddLine("AND jl2.Link = 0");
                addWhereStatement(b, "jl");
                b.AddLine("AND jl.Link = 0");
                b.AddLine("AND jl2.JOURNALLINK_ID IS NULL");

                b.AddLine("DELETE jl");
                b.From(databaseName, "JOURNALLINK", "jl");
                // Same filter as the SELECT but without Link = 0, so matching links of any Link
                // value are deleted.
                addWhereStatement(b, "jl");

                DeleteJournalStatement(b, databaseName, "@delJournal");
            }, cancellationToken);
        }

        private static void DeleteJournalStatement(SqlBuilder b, string databaseName, string zuLoeschendeJournale)
        {
            b.AddLine("DELETE d");
            b.From(databaseName, "DOKUMENT", "d");
            b.AddLine("INNER JOIN " + zuLoeschendeJournale + " jh");
            b.AddLine("ON d.JournalID = jh.JournalID");

            b.AddLine("DELETE j");
            b.From(databaseName, "JOURNAL", "j");
            b.AddLine("INNER JOIN " + zuLoeschendeJournale + " jh");
            b.AddLine("ON j.ID = jh.JournalID");

            b.AddLine("DELETE jl");
            b.From(databaseName, "JOURNALLINK", "jl");
            b.AddLine("INNER JOIN " + zuLoeschendeJournale + " jh");
            b.AddLine("ON jl.JournalID = jh.JournalID");

            b.AddLine("DELETE vt");
            b.From(databaseName, "VERTEILER", "vt");
            b.AddLine("INNER JOIN " + zuLoeschendeJournale + " jh");
            b.AddLine("ON vt.JournalID = jh.JournalID");

            // E-mails go before EMAILJOURNAL because their delete reaches them through
            // EMAILJOURNAL; in the reverse order no e-mail would match.
            b.AddLine("DELETE ym");
            b.From(databaseName, "EMAILS", "ym");
            b.InnerJoin(databaseName, "EMAILJOURNAL", "yj");
            b.AddLine("ON [ym].Id = [yj].EmailId");
            b.AddLine("INNER JOIN " + zuLoeschendeJournale + " jh");
            b.AddLine("ON [yj].JournalId = [jh].JournalID");
            b.AddLine($"WHERE [ym].{"EMailOrdnerID"} = {b[EMailOrdnerJournalPapierkorb]};");

            b.AddLine("DELETE yj");
            b.From(databaseName, "EMAILJOURNAL", "yj");
            b.AddLine("INNER JOIN " + zuLoeschendeJournale + " jh");
            b.AddLine("ON yj.JournalId = jh.JournalID;");
        }
    }
}
