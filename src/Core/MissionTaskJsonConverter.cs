/*
 * Deserializes a MissionTaskJ by loading the whole JSON object and reading the string under the
 * key from Phrases.Strings.fA(). That string picks one of six concrete task classes, and
 * Newtonsoft then populates the new instance from the same object. A missing or unknown value
 * reaches the throw, and MissionTaskLoader catches that exception per entry.
 */
using System;
using IxveRia;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core
{
    public class MissionTaskJsonConverter : JsonConverter<MissionTaskJ>
    {
        public override MissionTaskJ ReadJson(JsonReader reader, Type objectType, MissionTaskJ existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JObject jo = JObject.Load(reader);

            var TaskClassID = (string)jo[Phrases.Strings.fA()];

            MissionTaskJ Task;
            if (TaskClassID == Phrases.Strings.fa()) Task = new MissionTaskLandJ();
            else if (TaskClassID == Phrases.Strings.Fz()) Task = new MissionTaskTakeoffJ();
            else if (TaskClassID == Phrases.Strings.fB()) Task = new MissionTaskWinchRescueJ();
            else if (TaskClassID == Phrases.Strings.fb()) Task = new MissionTaskOverflyJ();
            else if (TaskClassID == Phrases.Strings.fC()) Task = new MissionTaskArrivalJ();
            else if (TaskClassID == Phrases.Strings.fc()) Task = new MissionTaskSearchJ();
            else throw new JsonSerializationException(Phrases.Strings.fD() + TaskClassID + Phrases.Strings.aP());

            // Populate fills the instance already created instead of deserializing again as
            // MissionTaskJ, so this converter is not chosen a second time for the same object.
            serializer.Populate(jo.CreateReader(), Task);

            return Task;
        }

        // Writing is left to the default serializer: this converter would be chosen again for the
        // same value and recurse without end.
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, MissionTaskJ value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
