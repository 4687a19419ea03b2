/*
 * Shared helpers that redirect console output to a log file, convert int lists and int-to-int
 * dictionaries to and from comma-separated text, and feed the lines of a delimited text table to a
 * caller-supplied parser. The string conversions come in pairs: String2Dict reads the flat
 * key,value,key,value layout that Dict2String writes, and String2List reads the layout that
 * List2String writes.
 */
using SLua;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PokeMon
{
    [CustomLuaClass]
    public class CommonFunction
    {
        public static void RedirectConsoleToFile(string runPath, string logPrefix)
        {
            string dir = runPath + "/log/";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // The name has the form prefix_MM_dd_HH_mm.log, so runs started within the same minute
            // share one file. OpenOrCreate plus the seek to the end makes a later run append
            // rather than overwrite.
            dir = dir + logPrefix + "_";
            dir = dir + DateTime.Now.ToString("MM_dd_HH_mm") + ".log";
            Console.WriteLine("LogFile={0}", dir);
            FileStream stream = new FileStream(dir, FileMode.OpenOrCreate, FileAccess.Write);
            stream.Seek(0L, SeekOrigin.End);
            StreamWriter writer = new StreamWriter(stream);
            Console.SetOut(writer);
            // With AutoFlush set, each console write goes straight to the file instead of waiting
            // in the writer's buffer.
            writer.AutoFlush = true;
        }

        /// <summary>
        /// Writes keys and values as one flat list in the dictionary's enumeration order: {3:5,
        /// 7:1} becomes "3,5,7,1". An empty dictionary gives an empty string.
        /// </summary>
        public static string Dict2String(Dictionary<int, int> dict)
        {
            string text = string.Empty;
            foreach (KeyValuePair<int, int> pair in dict)
            {
                if (text.Length > 0)
                {
                    text = text + ",";
                }
                text = text + pair.Key;
                text = text + "," + pair.Value;
            }
            return text;
        }

        public static Dictionary<int, int> String2Dict(string str)
        {
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            // Empty entries are dropped, so "3,,5" reads like "3,5". With an odd count the last
            // number is ignored, because the loop runs Length / 2 times. A repeated key throws
            // from Dictionary.Add, and a non-number throws from Convert.ToInt32.
            string[] source = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (source != null)
            {
                for (int i = 0; i < (source.Length / 2); i++)
                {
                    int key = Convert.ToInt32(source[2 * i]);
                    int value = Convert.ToInt32(source[(2 * i) + 1]);
                    dictionary.Add(key, value);
                }
            }
            return dictionary;
        }

        public static string List2String(List<int> list)
        {
            string text = string.Empty;
            foreach (int num in list)
            {
                if (text.Length > 0)
                {
                    text = text + ",";
                }
                text = text + num;
            }
            return text;
        }

        public static List<int> String2List(string str)
        {
            List<int> list = new List<int>();
            // As in String2Dict, empty entries are dropped and a non-number throws, so "1,,2"
            // gives [1, 2].
            string[] source = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (source != null)
            {
                for (int i = 0; i < source.Length; i++)
                {
                    int item = Convert.ToInt32(source[i]);
                    list.Add(item);
                }
            }
            return list;
        }

        public static bool LoadTableFromTxtSplitByTab(string ta, TxtTableParser parser, object param)
        {
            return LoadTableFromTxt(ta, new char[] { '\t' }, parser, param);
        }

        public static bool LoadTableFromTxt(string ta, char[] splitChar, TxtTableParser parser, object param)
        {
            if (ta != null)
            {
                // Splitting on '\n' and '\r' separately turns each CRLF into an extra empty line.
                // Such lines, and any line without the separator, split into one item and are
                // skipped. The index i passed to parser counts these skipped entries too.
                string[] strArray = ta.Split(new char[] { '\n', '\r' });
                for (int i = 0; i < strArray.Length; i++)
                {
                    string text = strArray[i];
                    string[] items = text.Split(splitChar);
                    try
                    {
                        if (items.Length > 1)
                        {
                            parser(i, items, param);
                        }
                        continue;
                    }
                    catch (Exception exception)
                    {
                        // An exception from the parser stops the whole load and returns false;
                        // rows already handed to the parser stay as the parser left them.
                        Console.WriteLine(exception.Message);
                        return false;
                    }
                }
                return true;
            }
            Console.WriteLine();
            return false;
        }
    }
}
