/*
 * JSON-bound set of edits for the dialog named by the required ID: ReplaceLines, PrependLines,
 * AppendLines and PropertyMods, each left null when absent from the JSON.
 */
using Newtonsoft.Json;

namespace IxveRia
{
    public class MissionModifyDialogDefinitionJ
    {
        public Form1 Form;

        [JsonProperty(Required = Required.Always)]
        public string ID { get; set; }
        public string[] ReplaceLines { get; set; }
        public string[] PrependLines { get; set; }
        public string[] AppendLines { get; set; }
        public string[] PropertyMods { get; set; }

        public MissionModifyDialogDefinitionJ()
        {
        }
    }
}
