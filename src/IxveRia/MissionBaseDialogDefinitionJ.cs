/*
 * JSON-bound dialog definition that Newtonsoft.Json rejects when ID is missing.
 * GetBaseDialogLinesForTask collects the Lines of every variant that matches a task.
 */
using Newtonsoft.Json;
using System.Linq;

namespace IxveRia
{
    public class MissionBaseDialogDefinitionJ
    {
        public Form1 Form;

        [JsonProperty(Required = Required.Always)]
        public string ID { get; set; }
        public MissionDialogVariantJ[] Variants { get; set; }
        public string[] Properties { get; set; }

        public string[] GetBaseDialogLinesForTask(MissionTaskJ Task)
        {
            string[] lines = new string[0];

            if (this.Variants != null)
            {
                // FindAll keeps the order of Variants, so lines come out variant by variant. Null
                // Variants or no match gives an empty array.
                MissionDialogVariantJ[] matching = System.Array.FindAll(Variants, v => v.Matches(Task));

                foreach (MissionDialogVariantJ variant in matching)
                {
                    lines = lines.Concat(variant.Lines).ToArray();
                }
            }

            return lines;
        }
    }
}
