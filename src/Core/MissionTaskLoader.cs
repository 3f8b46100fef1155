/*
 * Loads task class definitions from a JSON file in the application's base directory into a list,
 * which FindTaskClass later searches by ID. The file must hold an array under the key from
 * Phrases.Strings.Fp(). Each element is converted through a serializer that has
 * MissionTaskJsonConverter registered. An entry that fails with JsonSerializationException is
 * logged and skipped, while a parse error or any other exception ends the load with a log entry.
 * LoadMissionTasks must run before FindTaskClass, because the list is null until then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IxveRia;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Core
{
    public class MissionTaskLoader
    {
        private Form1 Form;
        private List<MissionTaskClassJ> TaskClasses;
        private JsonSerializer JSerializer;

        public MissionTaskLoader(Form1 Form)
        {
            this.Form = Form;
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.Converters.Add(new MissionTaskJsonConverter());
            // CreateDefault applies JsonConvert.DefaultSettings and then these settings, so every
            // ToObject call through JSerializer also resolves MissionTaskJ values through the
            // converter.
            JSerializer = JsonSerializer.CreateDefault(settings);
        }

        public void LoadMissionTasks()
        {
            // The list is replaced on every call, so a reload drops earlier classes. A missing
            // file or a missing array leaves it empty rather than null.
            TaskClasses = new List<MissionTaskClassJ>();

            string TaskClassesJsonPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Phrases.Strings.FO());

            if (!File.Exists(TaskClassesJsonPath))
            {
                Form.Log(Phrases.Strings.Fo() + TaskClassesJsonPath + Phrases.Strings.Fa(), Phrases.Strings.c());
                return;
            }

            Form.LogPlainLine();
            Form.LogPlainLine();
            Form.Log(Phrases.Strings.FP() + TaskClassesJsonPath + Phrases.Strings.aP(), Phrases.Strings.a());

            try
            {
                Newtonsoft.Json.Linq.JObject talist = JObject.Parse(File.ReadAllText(TaskClassesJsonPath, Encoding.UTF8));

                // Read desired value as JArray
                JArray jarr = (JArray)talist[Phrases.Strings.Fp()];
                if (jarr == null)
                {
                    Form.Log(Phrases.Strings.FQ(), Phrases.Strings.c());
                    return;
                }
                for (var i = 0; i < jarr.Count; ++i)
                {
                    Newtonsoft.Json.Linq.JToken ta_jo = jarr[i];
                    try
                    {
                        MissionTaskClassJ ta = ta_jo.ToObject<MissionTaskClassJ>(JSerializer);
                        ta.Form = Form;
                        TaskClasses.Add(ta);
                    }
                    catch (JsonSerializationException ex)
                    {
                        // The log names the entry by its 1-based position and its source line, or
                        // 0 when the token carries no line info; the loop then goes on with the
                        // next entry.
                        IJsonLineInfo lineInfo = ta_jo;
                        int lineNumber = lineInfo.HasLineInfo() ? lineInfo.LineNumber : 0;
                        Form.Log(string.Format(Phrases.Strings.FG(), i + 1, lineNumber, ex.Message), Phrases.Strings.c());
                    }
                }
            }
            catch (JsonReaderException ex)
            {
                // Only a reader failure is reported with the reader's line number; it usually
                // comes from parsing the file, before any entry has been added.
                Form.Log(string.Format(Phrases.Strings.Df(), ex.LineNumber, ex.Message), Phrases.Strings.c());
            }
            catch (Exception ex)
            {
                // This also catches a non-array value under the key, whose JArray cast throws
                // InvalidCastException, and any exception from an entry other than
                // JsonSerializationException, which ends the loop.
                Form.Log(Phrases.Strings.Fq() + ex.Message, Phrases.Strings.c());
            }
        }

        public MissionTaskClassJ FindTaskClass(string ID)
        {
            // IDs are compared exactly and case-sensitively; with duplicate IDs the first loaded
            // class wins, and no match throws instead of returning null.
            MissionTaskClassJ TaskClass = TaskClasses.FirstOrDefault(t => t.ID == ID);
            if (TaskClass == null)
            {
                throw new Exception(Phrases.Strings.FR() + ID + Phrases.Strings.Fr());
            }
            return TaskClass;
        }
    }
}
