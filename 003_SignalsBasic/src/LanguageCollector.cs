using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace System.Globalization
{
    /// <summary>
    /// A culture with the name to show for it in a language list.
    /// </summary>
    public class CultureInfoDisplayItem
    {
        private readonly CultureInfo cultureInfo;
        private readonly string displayName;

        public CultureInfoDisplayItem(CultureInfo cultureInfo, string displayName)
        {
            this.cultureInfo = cultureInfo;
            this.displayName = displayName;
        }

        public CultureInfo CultureInfo
        {
            get { return cultureInfo; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public override string ToString()
        {
            return displayName;
        }
    }

    /// <summary>
    /// Finds the languages the program has resources for: its neutral resource language, and each culture
    /// with a satellite assembly in a sub folder of the program folder.
    /// </summary>
    public class LanguageCollector
    {
        public enum LanguageNameDisplay
        {
            NativeName,
            /// <summary>The native name when it is written in Latin letters, else the English name.</summary>
            TransliteratedLanguageName
        }

        /// <param name="defaultIndex">Index of the current UI culture's language in the result, else 0.</param>
        public CultureInfoDisplayItem[] GetLanguages(LanguageNameDisplay display, out int defaultIndex)
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            List<CultureInfo> cultures = new List<CultureInfo>();
            NeutralResourcesLanguageAttribute neutral = (NeutralResourcesLanguageAttribute)Attribute.GetCustomAttribute(
                assembly, typeof(NeutralResourcesLanguageAttribute));
            CultureInfo neutralCulture = new CultureInfo(neutral != null ? neutral.CultureName : "en");
            // Listed as its language ("en" for "en-US"), the form the Language setting uses.
            cultures.Add(neutralCulture.IsNeutralCulture ? neutralCulture : neutralCulture.Parent);

            string folder = Path.GetDirectoryName(assembly.Location);
            string satellite = assembly.GetName().Name + ".resources.dll";
            if (Directory.Exists(folder))
            {
                foreach (string dir in Directory.GetDirectories(folder))
                {
                    if (!File.Exists(Path.Combine(dir, satellite)))
                    {
                        continue;
                    }
                    try
                    {
                        CultureInfo culture = new CultureInfo(Path.GetFileName(dir));
                        if (!cultures.Exists(c => c.Name == culture.Name))
                        {
                            cultures.Add(culture);
                        }
                    }
                    catch (ArgumentException)
                    {
                        // not a culture folder
                    }
                }
            }

            defaultIndex = 0;
            CultureInfoDisplayItem[] items = new CultureInfoDisplayItem[cultures.Count];
            for (int i = 0; i < cultures.Count; i++)
            {
                items[i] = new CultureInfoDisplayItem(cultures[i], Name(cultures[i], display));
                if (cultures[i].TwoLetterISOLanguageName == Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    defaultIndex = i;
                }
            }
            return items;
        }

        private static string Name(CultureInfo culture, LanguageNameDisplay display)
        {
            if (display == LanguageNameDisplay.TransliteratedLanguageName)
            {
                foreach (char c in culture.NativeName)
                {
                    if (c > '\u024F')
                    {
                        return culture.EnglishName;
                    }
                }
            }
            return culture.NativeName;
        }
    }

    /// <summary>
    /// Switches the user interface language of the running program.
    /// </summary>
    public class LanguageManager
    {
        private static readonly LanguageManager instance = new LanguageManager();

        public static LanguageManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Makes culture the UI culture of the calling thread; null means the neutral (default) resources.
        /// </summary>
        public void ChangeCurrentThreadUICulture(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentUICulture = culture ?? CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Reloads the texts of the form, its controls and its menu items from the form's resources in the
        /// current UI culture. Forms without resources keep their texts.
        /// </summary>
        public void ChangeLanguage(Form form)
        {
            ComponentResourceManager resources = new ComponentResourceManager(form.GetType());
            try
            {
                ApplyText(resources, form, "$this");
                ApplyTexts(resources, form.Controls);
            }
            catch (MissingManifestResourceException)
            {
            }
        }

        private static void ApplyTexts(ComponentResourceManager resources, Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                ApplyText(resources, control, control.Name);
                ToolStrip strip = control as ToolStrip;
                if (strip != null)
                {
                    ApplyTexts(resources, strip.Items);
                }
                ApplyTexts(resources, control.Controls);
            }
        }

        private static void ApplyTexts(ComponentResourceManager resources, ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                string text = resources.GetString(item.Name + ".Text");
                if (text != null)
                {
                    item.Text = text;
                }
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                {
                    ApplyTexts(resources, dropDown.DropDownItems);
                }
            }
        }

        private static void ApplyText(ComponentResourceManager resources, Control control, string name)
        {
            string text = string.IsNullOrEmpty(name) ? null : resources.GetString(name + ".Text");
            if (text != null)
            {
                control.Text = text;
            }
        }
    }
}
