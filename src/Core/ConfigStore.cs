/*
 * Keeps named configuration values as text, with bool and double parses cached on first use.
 * LoadLines fills the store from key: value lines. A load with isModified false may add keys,
 * while one with isModified true only updates keys already present, so defaults must be loaded
 * first. On a missing key, each Get method logs, stores a default entry and returns a fallback.
 * Because that entry makes Contains true, the key is logged only on the first lookup, and later
 * modified loads will accept it.
 */
namespace Core
{
    /// <summary>
    /// Text is the raw value. NumberValue and BoolValue cache parses of it and stay null until
    /// something sets them. IsModified records the flag the entry was stored with.
    /// </summary>
    public class ConfigValue
    {
        public string Text;
        public double? NumberValue;
        public bool? BoolValue;
        public bool IsModified;

        /// <summary>
        /// Leaves both caches null, so the next GetBool or GetDouble parses Text.
        /// </summary>
        public ConfigValue(string text, bool isModified)
        {
            Text = text;
            NumberValue = null;
            IsModified = isModified;
        }

        /// <summary>
        /// Seeds the number cache; BoolValue stays null.
        /// </summary>
        public ConfigValue(string text, double number, bool isModified)
        {
            Text = text;
            NumberValue = number;
            IsModified = isModified;
        }

        /// <summary>
        /// Seeds the bool cache; NumberValue stays null.
        /// </summary>
        public ConfigValue(string text, bool flag, bool isModified)
        {
            Text = text;
            BoolValue = flag;
            IsModified = isModified;
        }
    }

    public class ConfigStore
    {
        private IxveRia.Form1 form;
        /// <summary>
        /// Keys use the default string comparer, which is ordinal and case-sensitive.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, ConfigValue> entries = new System.Collections.Generic.Dictionary<string, ConfigValue>();

        public ConfigStore(IxveRia.Form1 owner)
        {
            form = owner;
        }

        /// <summary>
        /// Each line is split at its first colon and both sides are trimmed, so later colons stay
        /// in the value: "a: b:c" gives key a and value b:c. Lines without a colon, and lines whose
        /// key equals e(), are logged and skipped.
        /// </summary>
        public void LoadLines(string[] lines, bool isModified)
        {
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                if (-1 == colon)
                {
                    form.Log(Phrases.Strings.d() + line + Phrases.Strings.E(), Phrases.Strings.c());
                }
                else
                {
                    string key = line.Substring(0, colon).Trim();
                    string value = line.Substring(colon + 1).Trim();
                    if (Phrases.Strings.e() == key)
                    {
                        form.Log(Phrases.Strings.F() + line + Phrases.Strings.f(), Phrases.Strings.c());
                    }
                    else if (isModified && !Contains(key))
                    {
                        // Modified loads may only update known keys; default loads may also add new
                        // ones.
                        form.Log(Phrases.Strings.G() + key + Phrases.Strings.g(), Phrases.Strings.c());
                    }
                    else
                    {
                        Set(key, value, isModified);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. A Get call on a missing key adds an entry, and
        /// adding during enumeration makes the enumerator throw.
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, ConfigValue>> GetEntries()
        {
            return entries;
        }

        /// <summary>
        /// Example: loading "x: 5" as a default and then "x: 5" as modified keeps IsModified false,
        /// whereas "x: 6" as modified replaces the entry with IsModified true.
        /// </summary>
        public void Set(string key, string value, bool isModified)
        {
            // Same text keeps the existing entry with its modified flag and cached parse. New text
            // resets both caches and takes the new flag.
            if (!Contains(key) || value != entries[key].Text)
            {
                entries[key] = new ConfigValue(value, isModified);
            }
        }

        public bool Contains(string key)
        {
            return entries.ContainsKey(key);
        }

        /// <summary>
        /// Returns false for a missing key.
        /// </summary>
        public bool IsModified(string key)
        {
            return entries.ContainsKey(key) && entries[key].IsModified;
        }

        /// <summary>
        /// bool.TryParse accepts true or false in any letter case. A missing key or unparsable text
        /// is logged, replaced by an unmodified entry with text I(), and reported as false.
        /// </summary>
        public bool GetBool(string key)
        {
            if (!Contains(key))
            {
                form.Log(Phrases.Strings.H() + key + Phrases.Strings.h(), Phrases.Strings.c());
                // The two-argument overload takes false as the modified flag, so BoolValue stays null and
                // the default text is parsed on the next call.
                entries[key] = new ConfigValue(Phrases.Strings.I(), false);
                return false;
            }
            ConfigValue entry = entries[key];
            if (entry.BoolValue.HasValue)
            {
                return entry.BoolValue.Value;
            }
            bool parsed;
            if (bool.TryParse(entry.Text, out parsed))
            {
                entry.BoolValue = parsed;
                return parsed;
            }
            else
            {
                form.Log(Phrases.Strings.H() + key + Phrases.Strings.i() + entry.Text + Phrases.Strings.J(), Phrases.Strings.c());
                entries[key] = new ConfigValue(Phrases.Strings.I(), false);
                return false;
            }
        }

        /// <summary>
        /// Parses with NumberStyles.Float in the invariant culture, so 1.5 and 1e3 are accepted and
        /// 1,5 is not. A missing key stores K() with a cached 0, so later calls return 0 without
        /// logging again.
        /// </summary>
        public double GetDouble(string key)
        {
            if (!Contains(key))
            {
                form.Log(Phrases.Strings.H() + key + Phrases.Strings.j(), Phrases.Strings.c());
                entries[key] = new ConfigValue(Phrases.Strings.K(), 0, false);
                return 0;
            }
            ConfigValue entry = entries[key];
            if (entry.NumberValue.HasValue)
            {
                return entry.NumberValue.Value;
            }
            double parsed;
            if (double.TryParse(entry.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsed))
            {
                entry.NumberValue = parsed;
                return parsed;
            }
            else
            {
                form.Log(Phrases.Strings.H() + key + Phrases.Strings.k() + entry.Text + Phrases.Strings.L(), Phrases.Strings.c());
                // Unlike GetBool, the replaced entry keeps its modified flag; the cached value is 0.
                entries[key] = new ConfigValue(Phrases.Strings.K(), 0, entry.IsModified);
                return 0;
            }
        }

        /// <summary>
        /// A missing key is stored as e() with IsModified false, so later calls return e() without
        /// logging.
        /// </summary>
        public string GetString(string key)
        {
            if (!Contains(key))
            {
                form.Log(Phrases.Strings.H() + key + Phrases.Strings.l(), Phrases.Strings.c());
                entries[key] = new ConfigValue(Phrases.Strings.e(), false);
                return Phrases.Strings.e();
            }
            else
            {
                return entries[key].Text;
            }
        }
    }
}
