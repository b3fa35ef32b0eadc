/*
 * Parses key=value command-line arguments into a static dictionary that Get and Print read for the
 * rest of the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SetupLibrary
{
    class Arguments
    {
        private static Dictionary<string, string> ParsedArgs;

        internal static bool Parse(string[] args)
        {
            try
            {
                // Each argument splits at its first '=' only, so "a=b=c" gives key a and value
                // b=c. An argument without '=' throws IndexOutOfRangeException and a repeated key
                // throws ArgumentException. Either way Parse returns false and ParsedArgs keeps
                // its earlier value.
                ParsedArgs = args.Select(s => s.Split(new[] { '=' }, 2)).ToDictionary(s => s[0], s => s[1]);
                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Parse Arguments Exception, Reason:\n{0}", e.ToString());
            }

            return false;
        }

        internal static string Get(string key)
        {
            // Before a successful Parse, and for any absent key, the result is null; keys match
            // case-sensitively.
            if (ParsedArgs == null)
                return null;

            try
            {
                if (ParsedArgs.TryGetValue(key, out string val))
                    return val;
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Get Arguments Exception, Reason:\n{0}", e.ToString());
            }

            return null;
        }

        internal static string Print()
        {
            if (ParsedArgs == null)
                return null;

            try
            {
                return $"[{string.Join(", ", ParsedArgs.Select(s => s.Key + '=' + s.Value).ToArray())}]";
            }
            catch (Exception e)
            {
                Logger.WriteLine(Logger.Loglevel.ERROR, "Print Arguments Exception, Reason:\n{0}", e.ToString());
            }

            return null;
        }
    }
}
