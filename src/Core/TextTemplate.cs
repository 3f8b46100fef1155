/*
 * Prepares a dialog line for the voice announcer: Enqueue hands the object over, and Resolved
 * gives its expanded text. Placeholders between T() and s() are looked up in a fixed order.
 * Mission-wide names come first, then names that need a task (linked tasks and waypoint fields),
 * then the presenter's ConfigStore and the task's Environment store. The result goes through
 * TextFormatter.NormalizeText and is cached. Some placeholders act instead of inserting text: they
 * set MissionRunner.PatientOnBoard or show and hide dialogs. TextFormatter supplies static helpers
 * that format minutes, headings, distances, counts and compass or clock directions.
 */
using IxveRia;
using System;
using System.Globalization;
using System.Text;
using System.Linq;

namespace Core
{
    public class TextTemplate
    {
        private string template;
        private Form1 form;
        private DialogPresenter presenter;
        /// <summary>
        /// Null until the first Resolve and returned unchanged after that, so calling SetTemplate
        /// on an already resolved object does not change Resolved().
        /// </summary>
        private string resolvedText;

        public string GetTemplate()
        {
            return template;
        }

        public void SetTemplate(string value)
        {
            template = value;
        }

        public TextTemplate(string text, DialogPresenter dialog)
        {
            presenter = dialog;
            form = dialog.Form;

            this.SetTemplate(text);
        }

        public void Enqueue()
        {
            // Queues this object itself, not its text; expansion happens when Resolved() is first
            // called.
            form.GetVoiceAnnouncer.Enqueue(this);
        }

        /// <summary>
        /// ResolveNumber relies on this check before it strips one character from each end.
        /// </summary>
        public bool IsPause()
        {
            return this.GetTemplate().StartsWith(Phrases.Strings.P()) && this.GetTemplate().EndsWith(Phrases.Strings.p());
        }

        /// <summary>
        /// Drops the first and last characters of a pause template and parses the rest with
        /// ParseNumber. Any other template is logged and gives 0.
        /// </summary>
        public int ResolveNumber()
        {
            if (this.IsPause())
            {
                return this.ParseNumber(this.GetTemplate().Substring(1, this.GetTemplate().Length - 2));
            }
            else
            {
                form.Log(Phrases.Strings.Q() + this.GetTemplate() + Phrases.Strings.q(), Phrases.Strings.c());
                return 0;
            }
        }

        /// <summary>
        /// Skips as many leading characters as R() has, then parses the text up to the first r() as
        /// an invariant-culture integer. A failed parse is logged and returns 0, so callers cannot
        /// tell it apart from a real 0.
        /// </summary>
        private int ParseNumber(string text)
        {
            string rest = text.Substring(Phrases.Strings.R().Length);
            int number;
            int end = rest.IndexOf(Phrases.Strings.r());
            if (Int32.TryParse(rest.Substring(0, end), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            else
            {
                form.Log(Phrases.Strings.S() + text + Phrases.Strings.s(), Phrases.Strings.c());
                return 0;
            }
        }

        /// <summary>
        /// Resolves on first use and returns the cached text from then on.
        /// </summary>
        public string Resolved()
        {
            if (resolvedText == null)
            {
                Resolve();
            }
            return resolvedText;
        }

        public void Resolve()
        {
            if (resolvedText == null)
            {
                // Expands against presenter.Task as it stands at the first call; later changes to
                // that task are not picked up.
                resolvedText = TextFormatter.NormalizeText(this.ExpandPlaceholders(this.GetTemplate(), presenter.Task));
            }
        }

        /// <summary>
        /// Expands the first placeholder and recurses on the text after it, so placeholders are
        /// handled left to right. The closing match is searched from the start of the whole text,
        /// not from the opening. If it is missing or comes before the opening, the text is logged
        /// and e() replaces all of it, including any text before the placeholder.
        /// </summary>
        private string ExpandPlaceholders(string text, MissionTaskJ task)
        {
            int open = text.IndexOf(Phrases.Strings.T());
            if (-1 != open)
            {
                int close = text.IndexOf(Phrases.Strings.s());
                if (-1 != close && close > open)
                {
                    string before = text.Substring(0, open);
                    // The name runs from one character past the opening match up to the closing
                    // match, and scanning resumes one character past the closing match.
                    string name = text.Substring(open + 1, close - open - 1);
                    string after = text.Substring(close + 1);
                    // The resolved value is not rescanned here; only values that
                    // ResolvePlaceholder itself passes back through ExpandPlaceholders can hold
                    // further placeholders.
                    return before + ResolvePlaceholder(name, task) + ExpandPlaceholders(after, task);
                }
                else
                {
                    form.Log(Phrases.Strings.t() + text, Phrases.Strings.c());
                    return Phrases.Strings.e();
                }
            }
            else
            {
                return text;
            }
        }

        /// <summary>
        /// The first matching check wins. Exact names and prefixes that need no task come first, so
        /// they work even when task is null. Unknown names are logged and give e().
        /// </summary>
        private string ResolvePlaceholder(string name, MissionTaskJ task)
        {
            if (Phrases.Strings.U() == name)
            {
                return presenter.Mission.HeliCallsignString;
            }

            if (Phrases.Strings.u() == name)
            {
                return Phrases.Strings.V();
            }

            if (name.StartsWith(Phrases.Strings.R()))
            {
                return FormatNumberPlaceholder(name);
            }

            // The whole name, prefix included, goes to RunCommand, which expects an am() or an()
            // prefix. The placeholder itself inserts e().
            if (name.StartsWith(Phrases.Strings.v()) || name.StartsWith(Phrases.Strings.W()))
            {
                RunCommand(name);
                return Phrases.Strings.e();
            }

            // The w() and X() prefixes switch MissionRunner.PatientOnBoard on and off and insert e().
            if (name.StartsWith(Phrases.Strings.w()))
            {
                form.MissionRunner.PatientOnBoard = true;
                return Phrases.Strings.e();
            }

            if (name.StartsWith(Phrases.Strings.X()))
            {
                form.MissionRunner.PatientOnBoard = false;
                return Phrases.Strings.e();
            }

            // x(), Y() and y() format minute values through FormatMinutes: the own aircraft's
            // ZuluMinute, and the MissionRunner's LandingMinute and TakeoffMinute.
            if (Phrases.Strings.x() == name)
            {
                return TextFormatter.FormatMinutes(form.OwnAircraft.ZuluMinute());
            }

            if (Phrases.Strings.Y() == name)
            {
                return TextFormatter.FormatMinutes(form.MissionRunner.LandingMinute);
            }

            if (Phrases.Strings.y() == name)
            {
                return TextFormatter.FormatMinutes(form.MissionRunner.TakeoffMinute);
            }

            // Every branch below reads task. A null task is logged here, including one reached
            // through an aA() chain whose NextTask is null.
            if (null == task)
            {
                form.Log(Phrases.Strings.Z() + name + Phrases.Strings.z(), Phrases.Strings.c());
                return Phrases.Strings.e();
            }

            ConfigStore properties = presenter.GetProperties();

            // Strips the prefix and resolves the rest against task.NextTask, so repeating aA()
            // steps one task further ahead each time.
            if (name.StartsWith(Phrases.Strings.aA()))
            {
                return ResolvePlaceholder(name.Substring(Phrases.Strings.aA().Length), task.NextTask);
            }

            // Works like aA() but uses PrevTask, checks it for null first and logs the task's ID
            // when it is missing.
            if (name.StartsWith(Phrases.Strings.aa()))
            {
                if (null != task.PrevTask)
                {
                    return ResolvePlaceholder(name.Substring(Phrases.Strings.aa().Length), task.PrevTask);
                }
                else
                {
                    form.Log(Phrases.Strings.aB() + name + Phrases.Strings.ab() + task.ID + Phrases.Strings.aC(), Phrases.Strings.a());
                    return Phrases.Strings.e();
                }
            }

            // Allowed only when task.HasArrival is true; the rest of the name is then resolved
            // against task.PrevTask.
            if (name.StartsWith(Phrases.Strings.ac()))
            {
                if (task.HasArrival)
                {
                    return ResolvePlaceholder(name.Substring(Phrases.Strings.ac().Length), task.PrevTask);
                }
                else
                {
                    form.Log(Phrases.Strings.aB() + name + Phrases.Strings.ab() + task.ID + Phrases.Strings.aD(), Phrases.Strings.a());
                    return Phrases.Strings.e();
                }
            }

            // Values that are templates themselves (wind info, the ae() text, the ETA text, the
            // after-landing instructions) are expanded again with the same task. Plain waypoint
            // fields are returned as they are.
            if (Phrases.Strings.ad() == name)
            {
                return ExpandPlaceholders(task.Waypoint.WindInfo, task);
            }

            if (Phrases.Strings.aE() == name)
            {
                return ExpandPlaceholders(Phrases.Strings.ae(), task);
            }

            if (Phrases.Strings.aF() == name)
            {
                return task.Waypoint.InSightName;
            }

            if (Phrases.Strings.af() == name)
            {
                return task.Waypoint.Name;
            }

            if (Phrases.Strings.aG() == name)
            {
                return task.Waypoint.Distance;
            }

            if (Phrases.Strings.ag() == name)
            {
                return ExpandPlaceholders(task.Waypoint.GetETA(1.5), task);
            }

            if (Phrases.Strings.aH() == name)
            {
                return task.Waypoint.Direction8From;
            }

            if (Phrases.Strings.ah() == name)
            {
                return task.Waypoint.Direction8To;
            }

            if (Phrases.Strings.aI() == name)
            {
                return task.Waypoint.Direction16To;
            }

            if (Phrases.Strings.ai() == name)
            {
                return task.Waypoint.RelBearing8To;
            }

            if (Phrases.Strings.aJ() == name)
            {
                return task.Waypoint.RelBearing12To;
            }

            if (Phrases.Strings.aj() == name)
            {
                return task.Waypoint.FrequencyString;
            }

            if (Phrases.Strings.aK() == name)
            {
                return task.Waypoint.CallsignString;
            }

            if (Phrases.Strings.ak() == name)
            {
                return ExpandPlaceholders(task.DefaultAfterLandingInstruction, task);
            }

            if (Phrases.Strings.aL() == name)
            {
                return ExpandPlaceholders(task.DefaultAfterLandingInstructionReadback, task);
            }

            // Properties are checked after every built-in name, so they cannot override one. The
            // presenter's ConfigStore is searched before task.Environment, and both kinds of value
            // are expanded, so they may contain placeholders.
            if (properties.Contains(name))
            {
                return ExpandPlaceholders(properties.GetString(name), task);
            }

            if (task.Environment.Contains(name))
            {
                return ExpandPlaceholders(task.Environment.GetString(name), task);
            }

            form.Log(Phrases.Strings.al() + name + Phrases.Strings.s(), Phrases.Strings.c());
            return Phrases.Strings.e();
        }

        /// <summary>
        /// Parses the whole name with ParseNumber, which skips the R() prefix. A result of 0,
        /// whether parsed or from a failure, inserts e() instead of a formatted number.
        /// </summary>
        private string FormatNumberPlaceholder(string name)
        {
            int number = ParseNumber(name);
            if (number != 0)
            {
                return string.Format(Phrases.Strings.aM(), number);
            }
            else
            {
                return Phrases.Strings.e();
            }
        }

        /// <summary>
        /// Expects the prefix am() or an(), followed by an argument wrapped in ap() and aQ(). am()
        /// shows the dialog named by the argument and an() hides it. Any other shape is logged and
        /// ignored. The prefix is removed and the remainder trimmed before the wrapper is checked.
        /// </summary>
        private void RunCommand(string command)
        {
            command = command.Trim();

            string kind;
            if (command.StartsWith(Phrases.Strings.am()))
            {
                kind = Phrases.Strings.aN();
                command = command.Substring(Phrases.Strings.am().Length).Trim();
            }
            else if (command.StartsWith(Phrases.Strings.an()))
            {
                kind = Phrases.Strings.aO();
                command = command.Substring(Phrases.Strings.an().Length).Trim();
            }
            else
            {
                form.Log(Phrases.Strings.ao() + command + Phrases.Strings.aP(), Phrases.Strings.c());
                return;
            }

            string argument;
            if (command.StartsWith(Phrases.Strings.ap()) && command.EndsWith(Phrases.Strings.aQ()))
            {
                // Keeps the text between the first two and the last two characters; a 10-character
                // command gives a 6-character argument.
                argument = command.Substring(2, command.Length - 4);
            }
            else
            {
                form.Log(Phrases.Strings.aq() + command + Phrases.Strings.aP(), Phrases.Strings.c());
                return;
            }
            // Arguments containing parentheses or a single quote are rejected before reaching
            // MissionRunner.
            char[] forbidden = new char[] { '(', ')', '\'' };
            if (-1 != argument.IndexOfAny(forbidden))
            {
                form.Log(Phrases.Strings.aR() + argument + Phrases.Strings.aP(), Phrases.Strings.c());
                return;
            }

            if (Phrases.Strings.aN() == kind)
            {
                form.MissionRunner.ShowDialog(argument);
            }
            else if (Phrases.Strings.aO() == kind)
            {
                form.MissionRunner.HideDialog(argument);
            }
        }
    }

    /// <summary>
    /// Static formatting helpers. Most build text with string.Format, separate characters with
    /// SpellOut or SpellDigits, then substitute tokens with ExpandAbbreviations.
    /// </summary>
    public static class TextFormatter
    {
        public static string FormatMinutes(double value)
        {
            return ExpandAbbreviations(SpellOut(string.Format(Phrases.Strings.ar(), value))) ?? Phrases.Strings.e();
        }

        public static string FormatHeading(double heading)
        {
            // Math.Round without a mode rounds halves to even, so 0.5 gives 0 and 1.5 gives 2. A
            // rounded 0 becomes 360, so 0.4 is formatted as 360.
            int rounded = (int)Math.Round(heading, 0);

            if (0 == rounded)
            {
                rounded = 360;
            }

            return ExpandAbbreviations(SpellOut(string.Format(Phrases.Strings.aS(), rounded))) + Phrases.Strings.@as();
        }

        public static string FormatWords(string text)
        {
            return ExpandAbbreviations(SpellOut(text).Replace(Phrases.Strings.aT(), Phrases.Strings.at()));
        }

        public static string FormatNumber(int number)
        {
            return ExpandAbbreviations(SpellOut(number.ToString()));
        }

        public static string CompassPoint8(double bearing)
        {
            string[] names = new string[] {
                Phrases.Strings.aU(), Phrases.Strings.au(), Phrases.Strings.aV(), Phrases.Strings.av(),
                Phrases.Strings.aW(), Phrases.Strings.aw(), Phrases.Strings.aX(), Phrases.Strings.ax()
            };

            // Adding half a sector gives each name 45 degrees centred on its bearing, and the cast
            // truncates before the integer division. Example: 30 gives 52 / 45 = 1, and 350 gives
            // 372 / 45 = 8, which % 8 wraps to 0; 360 also maps to 0.
            int index = (int)(bearing + 22.5) / 45 % 8;
            return names[index];
        }

        public static string CompassPoint16(double bearing)
        {
            // The eight CompassPoint8 names sit at the even indices, with eight other names
            // between them.
            string[] names = new string[] {
                Phrases.Strings.aU(), Phrases.Strings.aY(), Phrases.Strings.au(), Phrases.Strings.ay(),
                Phrases.Strings.aV(), Phrases.Strings.aZ(), Phrases.Strings.av(), Phrases.Strings.az(),
                Phrases.Strings.aW(), Phrases.Strings.BA(), Phrases.Strings.aw(), Phrases.Strings.Ba(),
                Phrases.Strings.aX(), Phrases.Strings.BB(), Phrases.Strings.ax(), Phrases.Strings.Bb()
            };

            // Uses sectors of 22.5 degrees. Example: 100 gives 111.25 / 22.5 = 4.94, truncated to
            // 4; 355 gives 16.28, truncated to 16, which % 16 wraps to 0.
            int index = (int)((bearing + 11.25) / 22.5) % 16;
            return names[index];
        }

        /// <summary>
        /// Uses the same sector arithmetic as CompassPoint8 with a different set of names.
        /// </summary>
        public static string CompassPoint8Short(double bearing)
        {
            string[] names = new string[] {
                Phrases.Strings.BC(), Phrases.Strings.Bc(), Phrases.Strings.BD(), Phrases.Strings.Bd(),
                Phrases.Strings.BE(), Phrases.Strings.Be(), Phrases.Strings.BF(), Phrases.Strings.Bf()
            };

            int index = (int)(bearing + 22.5) / 45 % 8;
            return names[index];
        }

        public static string ClockPosition(double bearing)
        {
            string[] names = new string[] {
                Phrases.Strings.BG(), Phrases.Strings.Bg(), Phrases.Strings.BH(), Phrases.Strings.Bh(),
                Phrases.Strings.BI(), Phrases.Strings.Bi(), Phrases.Strings.BJ(), Phrases.Strings.Bj(),
                Phrases.Strings.BK(), Phrases.Strings.Bk(), Phrases.Strings.BL(), Phrases.Strings.Bl()
            };

            // Uses twelve 30-degree sectors. Example: 95 gives 110 / 30 = 3.67, so index 3; 350
            // gives 365 / 30 = 12.17, which % 12 wraps to 0.
            int index = (int)((bearing + 15) / 30) % 12;
            return names[index];
        }

        /// <summary>
        /// Appends BM() after every character. TrimEnd with an empty array then removes only
        /// trailing white-space characters.
        /// </summary>
        public static string SpellOut(string text)
        {
            string result = Phrases.Strings.e();

            foreach (char character in text)
            {
                result += character + Phrases.Strings.BM();
            }

            return result.TrimEnd(new char[] { });
        }

        /// <summary>
        /// Inserts BM() only between two adjacent digits and copies everything else unchanged.
        /// Example: A123B becomes A1, BM(), 2, BM(), 3B.
        /// </summary>
        public static string SpellDigits(string text)
        {
            string result = Phrases.Strings.e();
            for (int index = 0; index < text.Length; index++)
            {
                result += text[index];
                if ((index < (text.Length - 1)) && Char.IsDigit(text[index]) && Char.IsDigit(text[index + 1]))
                {
                    result += Phrases.Strings.BM();
                }
            }
            return result;
        }

        public static string FormatSpelling(string text)
        {
            return ExpandAbbreviations(SpellDigits(text));
        }

        /// <summary>
        /// Below a rounded 1.0 the value is given in tenths behind Bm(): 0.64 rounds to 6 tenths.
        /// From 10 tenths up, the rounded whole number is used, and a rounded 1 gets the fixed text
        /// Bn(). For example, 0.96 gives 10 tenths and then rounds to 1, so the result is Bn(),
        /// while 2.5 rounds to even and gives 2.
        /// </summary>
        public static string FormatDistance(double distance)
        {
            int tenths = (int)Math.Round(distance * 10, 0);
            if (tenths <= 9)
            {
                return Phrases.Strings.Bm() + FormatNumber(tenths) + Phrases.Strings.BN();
            }

            int whole = (int)Math.Round(distance, 0);
            if (1 == whole)
            {
                return Phrases.Strings.Bn();
            }

            return FormatNumber(whole) + Phrases.Strings.BN();
        }

        /// <summary>
        /// A rounded 1 gets the fixed text BO(). Any other count, 0 included, is FormatNumber
        /// followed by Bo().
        /// </summary>
        public static string FormatCount(double count)
        {
            int rounded = (int)Math.Round(count, 0);
            if (1 == rounded)
            {
                return Phrases.Strings.BO();
            }

            return FormatNumber(rounded) + Phrases.Strings.Bo();
        }

        /// <summary>
        /// Each Replace works on the previous result, so a later pattern can match text an earlier
        /// one produced, and reordering the chain can change the output. It searches for nine of
        /// the twelve ClockPosition names, all but BG(), BL() and Bl().
        /// </summary>
        public static string ExpandAbbreviations(string text)
        {
            return text.Replace(Phrases.Strings.K(), Phrases.Strings.BP())
                    .Replace(Phrases.Strings.Bg(), Phrases.Strings.Bp())
                    .Replace(Phrases.Strings.BH(), Phrases.Strings.BQ())
                    .Replace(Phrases.Strings.Bh(), Phrases.Strings.Bq())
                    .Replace(Phrases.Strings.BI(), Phrases.Strings.BR())
                    .Replace(Phrases.Strings.Bi(), Phrases.Strings.Br())
                    .Replace(Phrases.Strings.BJ(), Phrases.Strings.BS())
                    .Replace(Phrases.Strings.Bj(), Phrases.Strings.Bs())
                    .Replace(Phrases.Strings.BK(), Phrases.Strings.BT())
                    .Replace(Phrases.Strings.Bk(), Phrases.Strings.Bt());
        }

        /// <summary>
        /// BU(), Bu() and BV() become BM(), then four more substitutions run and the result is
        /// trimmed. As in ExpandAbbreviations, each Replace sees the previous result.
        /// </summary>
        public static string NormalizeText(string text)
        {
            return text.Replace(Phrases.Strings.BU(), Phrases.Strings.BM())
                    .Replace(Phrases.Strings.Bu(), Phrases.Strings.BM())
                    .Replace(Phrases.Strings.BV(), Phrases.Strings.BM())
                    .Replace(Phrases.Strings.Bv(), Phrases.Strings.BW())
                    .Replace(Phrases.Strings.Bw(), Phrases.Strings.aT())
                    .Replace(Phrases.Strings.BX(), Phrases.Strings.Bx())
                    .Replace(Phrases.Strings.BY(), Phrases.Strings.By())
                    .Trim();
        }
    }
}
