/*
 * An IGAManager whose AsynSendGAReport has an empty body, so reports handed to it are not sent
 * anywhere.
 */
using TS.Common.FlashBack;

namespace UltData.Manager
{
    public class FlashBackLogGAManaer : IGAManager
    {
        int iPid = 0;
        string strMail;
        string strVersion;
        string strSiteName;
        public void AsynSendGAReport(string category, string action, string label)
        {
            
        }
    }
}
