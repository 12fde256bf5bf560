// Stand-in for the Command Line Parser Library 1.x usage text (namespace CommandLine.Text), written
// from CommandLineOptions.GetUsage: only the members it uses.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace CommandLine.Text
{
    public class HelpText
    {
        private readonly string heading;
        private readonly List<string> preOptionsLines = new List<string>();
        private readonly List<BaseOptionAttribute> options = new List<BaseOptionAttribute>();

        public HelpText(string heading)
        {
            this.heading = heading;
        }

        public bool AdditionalNewLineAfterOption { get; set; }

        public void AddPreOptionsLine(string value)
        {
            preOptionsLines.Add(value);
        }

        /// <summary>
        /// Lists the attributed fields of options, then its help option.
        /// </summary>
        public void AddOptions(object options)
        {
            foreach (FieldInfo field in options.GetType().GetFields())
                this.options.AddRange((BaseOptionAttribute[])field.GetCustomAttributes(typeof(OptionAttribute), false));
            foreach (MethodInfo method in options.GetType().GetMethods())
                this.options.AddRange((BaseOptionAttribute[])method.GetCustomAttributes(typeof(HelpOptionAttribute), false));
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine(heading);
            foreach (string line in preOptionsLines)
                text.AppendLine(line);
            int width = 0;
            foreach (BaseOptionAttribute option in options)
                width = Math.Max(width, Names(option).Length);
            foreach (BaseOptionAttribute option in options)
            {
                // Each option stays on one line however long its help text is; the library's
                // HelpText wraps long help text at its display width, which this stub never does.
                text.AppendLine("  " + Names(option).PadRight(width) + "    " + option.HelpText);
                if (AdditionalNewLineAfterOption) text.AppendLine();
            }
            return text.ToString();
        }

        public static implicit operator string(HelpText help)
        {
            return help.ToString();
        }

        private static string Names(BaseOptionAttribute option)
        {
            return "-" + option.ShortName + ", --" + option.LongName;
        }
    }
}
