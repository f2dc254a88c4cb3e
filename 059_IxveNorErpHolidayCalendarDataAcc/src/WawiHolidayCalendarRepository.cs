namespace IxveNor.Erp.HolidayCalendarDataAccessModule
{
    using System;
    using System.Data.SqlClient;
    using HolidayCalendarXMLModule;

    /// <summary>
    /// Repository for the SQL-Server: all operations regarding the wawi holiday calendar entries.
    /// </summary>
    public class WawiHolidayCalendarRepository : IWawiHolidayCalendarRepository
    {
        /// <summary>
        /// Selects the single holiday entry by block, ini file name and entry key; only the first
        /// row returned is ever read, so any further matching rows are ignored.
        /// </summary>
        private const string FeiertageSQLQuery = "select [Wert] from [dbo].[IniFiles] where Block='KALENDER' and IniFileName='DATEN.INI' and Eintrag='FEIERT'";

        /// <summary>
        /// Initializes a new instance of the <see cref="WawiHolidayCalendarRepository"/> class.
        /// </summary>
        /// <param name="dataConnectionString">Connection string used to connect to the sql-server db.</param>
        public WawiHolidayCalendarRepository(string dataConnectionString)
        {
            this.ConnectionString = dataConnectionString;
        }

        private string ConnectionString { get; }

        /// <summary>
        /// Reads the Feiertage of the wawi holiday calendar on the sql server.
        /// </summary>
        /// <returns>returns the wawi holiday calendar Feiertage..</returns>
        public Feiertage ReadFeiertage()
        {
            using (var conn = new SqlConnection(this.ConnectionString))
            {
                conn.Open();
                SqlCommand sqlCmd = new SqlCommand();
                sqlCmd.Connection = conn;
                sqlCmd.CommandType = System.Data.CommandType.Text;
                sqlCmd.CommandText = FeiertageSQLQuery;

                // The reader is disposed before the connection, so the return inside both using
                // blocks still closes the connection.
                using (SqlDataReader rd = sqlCmd.ExecuteReader())
                {
                    if (rd.HasRows)
                    {
                        if (rd.Read())
                        {
                            // A database NULL becomes DBNull, whose ToString gives an empty
                            // string, so the converter receives that instead of null.
                            return WawiHolidayCalendarEntriesConverter.Convert(rd[0]?.ToString());
                        }
                    }
                }
            }

            // Reached when no matching entry exists; callers receive null rather than an empty
            // holiday list.
            return null;
        }
    }
}
