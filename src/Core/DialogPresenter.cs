/*
 * Builds a dialog as an ordered list of TextTemplate lines, then either queues the lines for
 * display or writes them to the log. A task dialog is built lazily: the first call to GetLines or
 * GetProperties looks up the task class's base definition and the task's modify definition by this
 * presenter's ID, merges them and caches the result. Dialogs built from given lines get those
 * lines at once, plus an empty ConfigStore, so no definition lookup happens for them. Show and
 * LogDialog both read through GetLines, so either one triggers the lazy build when needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveRia;

namespace Core
{
    /// <summary>
    /// Task dialog 
    /// </summary>
    public class DialogPresenter
    {
        public IxveRia.Form1 Form;
        private string id;
        public MissionTaskJ Task;
        public MissionDefJ Mission;
        /// <summary>
        /// Null until SetLines runs; GetLines treats null as the signal to build the lines from the
        /// task's definitions.
        /// </summary>
        private List<TextTemplate> dialogLines;
        private ConfigStore dialogLineProperties;
        public string GetID() => id;
        public void SetID(string Value) => id = Value;

        /// <summary>
        /// For Task Briefing/Debriefing
        /// </summary>
        public DialogPresenter(string ID, MissionTaskJ Task)
        {
            Form = Task.Form;            
            SetID(ID);
            this.Task = Task;
            Mission = Task.Mission;
        }

        /// <summary>
        /// For Mission Briefing
        /// </summary>
        public DialogPresenter(string ID, string[] Lines, MissionDefJ Mission)
        {
            Form = Mission.Form;
            SetID(ID);
            this.Task = null;
            this.Mission = Mission;
            SetLines(Lines);
            dialogLineProperties = new ConfigStore(Form);
        }

        /// <summary>
        /// Uses Phrases.Strings.e() as the ID; the lines and an empty property store are set here,
        /// so no definition lookup ever uses that ID.
        /// </summary>
        public DialogPresenter(string[] Lines, MissionTaskJ Task)
        {
            Form = Task.Form;
            SetID(Phrases.Strings.e());
            this.Task = Task;
            this.Mission = Task.Mission;
            SetLines(Lines);
            dialogLineProperties = new ConfigStore(Form);
        }

        /// <summary>
        /// Returns original and/of modified dialog lines
        /// </summary>
        public List<TextTemplate> GetLines()
        {
            // No modify definition keeps the base lines, and ReplaceLines discards them. Otherwise
            // PrependLines, the base lines and AppendLines are joined in that order: base [A, B]
            // with prepend [X] and append [Y] gives [X, A, B, Y].
            if (dialogLines == null)
            {
                MissionBaseDialogDefinitionJ DefaultDialog = Task?.TaskClass?.GetBaseDialogDefinitionByID(GetID());
                MissionModifyDialogDefinitionJ ModifiedDialog = Task?.GetModifyDialogDefinitionByID(GetID());

                // A missing base definition yields no base lines rather than null, so prepended
                // and appended lines can still be merged below.
                string[] Lines = DefaultDialog?.GetBaseDialogLinesForTask(Task) ?? new string[0];
                if (ModifiedDialog == null)
                {
                    SetLines(Lines);
                } else if (ModifiedDialog.ReplaceLines != null)
                {
                    SetLines(ModifiedDialog.ReplaceLines);
                } else
                {
                    // Starts with an empty list because AddLines appends to an existing list.
                    SetLines(new string[0]);

                    if (ModifiedDialog.PrependLines != null)
                    {
                        AddLines(ModifiedDialog.PrependLines);
                    }

                    AddLines(Lines);

                    if (ModifiedDialog.AppendLines != null)
                    {
                        AddLines(ModifiedDialog.AppendLines);
                    }
                }
            }
            return dialogLines;
        }

        public ConfigStore GetProperties()
        {
            // Default properties load first and the modifications second, so the modification
            // lines are applied on top of the defaults.
            if (dialogLineProperties == null)
            {
                dialogLineProperties = new ConfigStore(Form);

                string[] DefaultProperties = Task?.TaskClass.GetBaseDialogDefinitionByID(GetID())?.Properties;
                string[] ModifiedProperties = Task?.GetModifyDialogDefinitionByID(GetID())?.PropertyMods;

                if (DefaultProperties != null)
                {
                    dialogLineProperties.LoadLines(DefaultProperties, false);
                }

                if (ModifiedProperties != null)
                {
                    dialogLineProperties.LoadLines(ModifiedProperties, true);
                }
            }
            return dialogLineProperties;
        }

        public void Show()
        {
            // Queues the lines in list order; the list is built here if it is not yet cached.
            foreach (var Line in GetLines())
            {
                Line.Enqueue();
            }
        }

        /// <summary>
        /// Replaces all lines with new ones
        /// </summary>
        public void SetLines(string[] Lines)
        {
            // Discards any cached lines; each new line is trimmed and wrapped in a TextTemplate
            // that keeps a reference to this presenter.
            dialogLines = new List<TextTemplate>();
            AddLines(Lines);
        }

        /// <summary>
        /// Appends lines, usually used for modifiers
        /// </summary>
        public void AddLines(string[] Lines)
        {
            // Needs dialogLines to exist, which SetLines ensures; a null entry in Lines throws at
            // Trim.
            foreach (string Line in Lines)
            {
                dialogLines.Add(new TextTemplate(Line.Trim(), this));
            }
        }


        public virtual void LogDialog()
        {
            // Nothing at all is logged for a dialog without lines, not even its ID.
            if (GetLines().Count == 0) return;

            Form.Log(Phrases.Strings.Fj() + GetID() + Phrases.Strings.FK(), Phrases.Strings.a());

            if (GetProperties().GetEntries().Count() > 0)
            {
                Form.Log(Phrases.Strings.Fk(), Phrases.Strings.a());

                foreach (var Property in GetProperties().GetEntries())
                {
                    Form.Log(Phrases.Strings.FL() + Property.Key + Phrases.Strings.Fl() + Property.Value.Text, Phrases.Strings.a());
                }
            }

            // Raw templates are logged before the resolved text, so both forms of every line
            // appear in the log.
            Form.Log(Phrases.Strings.FM(), Phrases.Strings.a());
            foreach (var Line in GetLines())
            {
                Form.Log(Phrases.Strings.FL() + Line.GetTemplate(), Phrases.Strings.a());
            }

            Form.Log(Phrases.Strings.Fm(), Phrases.Strings.a());
            foreach (var Line in GetLines())
            {
                // Resolve has to run before Resolved reads the result for the same line.
                Line.Resolve();
                Form.Log(Phrases.Strings.FL() + Line.Resolved(), Phrases.Strings.a());
            }
        }
    }
}
