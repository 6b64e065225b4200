// Stand-in for the survey library's config model, the shape of TSConfig.json.
namespace TSQuestionnaireLib.Model
{
    public class TSconfigs
    {
        public TSQuestionnaires TSQuestionnaires { get; set; }
    }

    public class TSQuestionnaires
    {
        /// <summary>
        /// HKEY_CURRENT_USER subkey that holds the installer's "Inno Setup: Language" value.
        /// </summary>
        public string RegistryUri { get; set; }
    }
}
