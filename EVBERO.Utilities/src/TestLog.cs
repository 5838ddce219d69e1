/*
 * Appends one line of text to the file named by the LogPath environment variable, creating the
 * file if absent.
 */
using System;
using System.IO;
using System.Web;

namespace EVBERO.Utilities
{
    public class TestLog
    {
        public static void SetLog(string text)
        {
            var path = Environment.GetEnvironmentVariable("LogPath");
            using (StreamWriter w = File.AppendText(path))
            {
                w.WriteLine(text);
                w.Close();
            }
        }
    }
}
