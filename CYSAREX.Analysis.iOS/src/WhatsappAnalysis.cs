/*
 * Sets up the shared SQLite analysis for the iOS WhatsApp restore type. The constructor registers
 * one query that reads messages joined to their chat sessions and media items, and one that counts
 * chat sessions. Once analysis finishes, the collected rows are passed to the callback one at a
 * time.
 */
using System;
using TS.Foundation.Data.Api;
using TS.Foundation.Data.Restore;

namespace CYSAREX.Analysis.iOS.iOSBackupAnalysis
{
    public class WhatsappAnalysis : SqliteAnalysis
    {
        public WhatsappAnalysis()
        {
			m_analysisType = RestoreOptionType.IOSWhatsapp;

			// A message joins a session when either its sender or its recipient JID equals the
			// session's contact JID. The left join keeps messages that have no media, leaving path
			// and thumb null. The date keeps its first ten characters plus a fixed offset, and + 0
			// makes SQLite treat both dates as numbers.
			m_dbAnalyse.Add("select ZWAMESSAGE.[Z_PK], ZMEDIALOCALPATH as path, ZXMPPTHUMBPATH as thumb, ZISFROMME as flags, ZMESSAGETYPE as type, substr(ZMESSAGEDATE, 1, 10) + 0978307200 as datetime, ZLASTMESSAGEDATE + 0, ZCONTACTJID as address, ZPARTNERNAME as name, ZTEXT as text from ZWAMESSAGE, ZWACHATSESSION on(ZWAMESSAGE.ZFROMJID = ZWACHATSESSION.ZCONTACTJID or ZWAMESSAGE.ZTOJID = ZWACHATSESSION.ZCONTACTJID) and (text is not null or path is not null) left join ZWAMEDIAITEM on ZWAMEDIAITEM.[ZMESSAGE] = ZWAMESSAGE.[Z_PK] order by ZWAMESSAGE.[Z_PK]"); 

            // count(ZCONTACTJID) skips sessions whose JID is null.
            m_calcCount.Add("select count(ZCONTACTJID) from ZWACHATSESSION");
        }


        private void ado()
        {
            

        }

        protected override void AnalysisDone()
        {
            if (m_callback != null)
            {
                // The index is 1-based and sent with the total, so the third of five rows arrives
                // as 3 of 5. With no rows, nothing is sent.
                for (int i = 0; i < m_datas.Count; i++)
                    m_callback.OnReceive(m_analysisType, m_datas[i], (uint)(i + 1), (uint)m_datas.Count);
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // The finally runs base disposal even if cleanup above it throws. The
                    // non-disposing branch calls base disposal too.
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }
    }
}
