/*
 * Appends timestamped lines to LogProcDescargas.log in the folder named by PATH_FILE, creating the
 * file when it is absent, so PATH_FILE has to be set before the first Log call.
 */
using System;
using System.IO;

namespace ElraTor
{
    class Logger
    {
        public static string PATH_FILE { get; set; }
        public static void verifyFile()
        {
            try
            {
                if (!File.Exists(PATH_FILE + "\\LogProcDescargas.log"))
                {
                    File.Create(PATH_FILE + "\\LogProcDescargas.log").Close();
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            
        }

        /// <summary>
        /// Errors in creating or writing the file are printed to the console and not thrown, so
        /// logging never stops the caller.
        /// </summary>
        public static void Log(string log)
        {
            verifyFile();
            try
            {
                StreamWriter sw = new StreamWriter(PATH_FILE + "\\LogProcDescargas.log", true);
                sw.WriteLine("[" + DateTime.Now.ToString() + "] : " + log);
                sw.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
