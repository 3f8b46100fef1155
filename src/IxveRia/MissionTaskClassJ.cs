/*
 * Holds one loaded task class: its required ID, property lines and base dialog definitions.
 * GetBaseDialogDefinitionByID returns the first dialog with a matching ID after giving it the
 * owning Form, and it logs and returns null when none matches. Dialogs must not be null for that
 * lookup.
 */
using System.Linq;
using Core;
using Newtonsoft.Json;

namespace IxveRia
{
    public class MissionTaskClassJ
    {
        public Form1 Form;

        [JsonProperty(Required = Required.Always)]
        public string ID { get; set; }
        public string[] Properties { get; set; }
        public MissionBaseDialogDefinitionJ[] Dialogs { get; set; }
        private ConfigStore m_Environment;

        public MissionBaseDialogDefinitionJ GetBaseDialogDefinitionByID(string ID)
        {
            MissionBaseDialogDefinitionJ Definition = Dialogs.FirstOrDefault(d => d.ID == ID);
            if (Definition != null)
            {
                Definition.Form = Form;
                return Definition;
            }
            Form.Log(Phrases.Strings.FN() + ID + Phrases.Strings.Fn() + this.ID + Phrases.Strings.aP(), Phrases.Strings.c());
            return null;
        }
    }
}
