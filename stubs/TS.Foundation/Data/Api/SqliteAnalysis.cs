// Stand-in for the maker's TS.Foundation library (outside code): the base of the analyses that read one
// SQLite database of a backup. It runs the subclass's queries with System.Data.SQLite and hands the rows
// to the subclass, which passes them on to the receiver.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using TS.Foundation.Data.Restore;

namespace TS.Foundation.Data.Api
{
    public abstract class SqliteAnalysis : IDisposable
    {
        protected RestoreOptionType m_analysisType;
        /// <summary>Queries whose rows are the records.</summary>
        protected List<string> m_dbAnalyse = new List<string>();
        /// <summary>Queries whose single values add up to the total.</summary>
        protected List<string> m_calcCount = new List<string>();
        /// <summary>The rows read, one column-name-to-value map a row.</summary>
        protected List<Dictionary<string, object>> m_datas = new List<Dictionary<string, object>>();
        protected long m_total;
        protected IAnalysisCallback m_callback;
        private SQLiteConnection m_connection;

        /// <summary>
        /// Reads the database at <paramref name="dbPath"/> and reports its rows to <paramref name="callback"/>.
        /// </summary>
        public void Analysis(string dbPath, IAnalysisCallback callback)
        {
            m_callback = callback;
            m_datas.Clear();
            m_total = 0;
            m_connection = new SQLiteConnection("Data Source=" + dbPath + ";Read Only=True");
            m_connection.Open();
            foreach (string sql in m_calcCount)
            {
                using (var command = new SQLiteCommand(sql, m_connection))
                {
                    m_total += Convert.ToInt64(command.ExecuteScalar());
                }
            }
            foreach (string sql in m_dbAnalyse)
            {
                using (var command = new SQLiteCommand(sql, m_connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new Dictionary<string, object>();
                        for (int i = 0; i < reader.FieldCount; i++)
                            row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        m_datas.Add(row);
                    }
                }
            }
            AnalysisDone();
        }

        protected virtual void AnalysisDone()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_connection?.Dispose();
                m_connection = null;
            }
        }
    }
}
