// Stand-in for the Command Line Parser Library 1.x (namespace CommandLine), which no registry here
// serves. Written from the calls in CommandLineOptions.cs and Util.cs: only the members they use.
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace CommandLine
{
    public abstract class BaseOptionAttribute : Attribute
    {
        protected BaseOptionAttribute(string shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }
        public string ShortName { get; private set; }
        public string LongName { get; private set; }
        public string HelpText { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class OptionAttribute : BaseOptionAttribute
    {
        public OptionAttribute(string shortName, string longName) : base(shortName, longName) { }
    }

    /// <summary>
    /// Marks the method that returns the usage text for -h/--help.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HelpOptionAttribute : BaseOptionAttribute
    {
        public HelpOptionAttribute(string shortName, string longName) : base(shortName, longName) { }
    }

    /// <summary>
    /// Marks the field that takes the arguments which are not options, as a new list of the given type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ValueListAttribute : Attribute
    {
        public ValueListAttribute(Type concreteType)
        {
            ConcreteType = concreteType;
            MaximumElements = -1;
        }
        public Type ConcreteType { get; private set; }
        /// <summary>
        /// Most values accepted; -1 for no limit.
        /// </summary>
        public int MaximumElements { get; set; }
    }

    public interface ICommandLineParser
    {
        bool ParseArguments(string[] args, object options);
    }

    public class CommandLineParserSettings
    {
        public CommandLineParserSettings(TextWriter helpWriter)
        {
            HelpWriter = helpWriter;
        }
        public TextWriter HelpWriter { get; private set; }
    }

    public class CommandLineParser : ICommandLineParser
    {
        private readonly CommandLineParserSettings settings;

        public CommandLineParser(CommandLineParserSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Fills the attributed fields of options from -l value, -lvalue, --log value or --log=value;
        /// the help option writes the usage and returns true. False on an unknown option, a missing or
        /// non-numeric value, or more values than the value list allows.
        /// </summary>
        public bool ParseArguments(string[] args, object options)
        {
            Type type = options.GetType();
            IList values = null;
            int maximumElements = -1;
            foreach (FieldInfo field in type.GetFields())
            {
                ValueListAttribute valueList = (ValueListAttribute)Attribute.GetCustomAttribute(field, typeof(ValueListAttribute));
                if (valueList == null) continue;
                values = (IList)Activator.CreateInstance(valueList.ConcreteType);
                maximumElements = valueList.MaximumElements;
                field.SetValue(options, values);
            }
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (arg.Length < 2 || arg[0] != '-')
                {
                    if (values == null) return false;
                    values.Add(arg);
                    continue;
                }
                bool isLong = arg.StartsWith("--");
                string name;
                string value = null;
                if (isLong)
                {
                    name = arg.Substring(2);
                    int equals = name.IndexOf('=');
                    if (equals >= 0)
                    {
                        value = name.Substring(equals + 1);
                        name = name.Substring(0, equals);
                    }
                }
                else
                {
                    name = arg.Substring(1, 1);
                    if (arg.Length > 2) value = arg.Substring(2);
                }

                foreach (MethodInfo method in type.GetMethods())
                {
                    HelpOptionAttribute help = (HelpOptionAttribute)Attribute.GetCustomAttribute(method, typeof(HelpOptionAttribute));
                    if (help != null && name == (isLong ? help.LongName : help.ShortName))
                    {
                        settings.HelpWriter.Write(method.Invoke(options, null));
                        return true;
                    }
                }

                FieldInfo target = null;
                foreach (FieldInfo field in type.GetFields())
                {
                    OptionAttribute option = (OptionAttribute)Attribute.GetCustomAttribute(field, typeof(OptionAttribute));
                    if (option != null && name == (isLong ? option.LongName : option.ShortName)) target = field;
                }
                if (target == null) return false;
                if (target.FieldType == typeof(bool))
                {
                    if (value != null) return false;
                    target.SetValue(options, true);
                    continue;
                }
                if (value == null)
                {
                    if (i + 1 >= args.Length) return false;
                    value = args[++i];
                }
                if (target.FieldType == typeof(int))
                {
                    int number;
                    if (!int.TryParse(value, out number)) return false;
                    target.SetValue(options, number);
                }
                else
                    target.SetValue(options, value);
            }
            return maximumElements < 0 || values.Count <= maximumElements;
        }
    }
}
