// Stand-in for the survey library's back end, which sends the answers: it sends nothing.
namespace TSQuestionnaireLibBack
{
    public static class QuestionnaireBack
    {
        /// <summary>
        /// Prepares the back end; the stand-in has nothing to prepare.
        /// </summary>
        public static void BackInit()
        {
        }
    }
}
