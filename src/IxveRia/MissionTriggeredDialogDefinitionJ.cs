/*
 * Holds one triggered dialog read from JSON; deserialization fails unless the ID, trigger and
 * lines are all present.
 */
using Newtonsoft.Json;

namespace IxveRia
{
    public class MissionTriggeredDialogDefinitionJ
    {
        [JsonProperty(Required = Required.Always)]
        public string ID { get; set; }

        [JsonProperty(Required = Required.Always)]
        public MissionDialogTriggerJ Trigger { get; set; }


        [JsonProperty(Required = Required.Always)]
        public string[] Lines { get; set; }

    }
}
