/*
 * Entry point that takes one argument holding five values separated by '¬', sends the metrics file
 * and writes the outcome to ResProcDescargas.log.
 */
using System;
using System.IO;

namespace ElraTor
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 1)
            {
                // The parts are, in order: cloud user, cloud password, metrics file path, folder
                // for the log and response files, and config folder holding ElraTor.ini. Any other
                // count ends the program with nothing written.
                string[] all_args = args[0].Split('¬');
                if (all_args.Length == 5)
                {
                    // Guardando la ruta principal
                    Logger.PATH_FILE = all_args[3];
                    // PATH_FILE is set before any logging, since the Client and Metric
                    // constructors also log.
                    Logger.Log("[ELRATOR INFO]: ------------- Start --------------");
                    Logger.Log("[ELRATOR INFO]: Args");
                    Logger.Log("[ELRATOR INFO]: Arg 3 -> " + all_args[2]);
                    Logger.Log("[ELRATOR INFO]: Arg 4 -> " + all_args[3]);
                    Logger.Log("[ELRATOR INFO]: Arg 5 -> " + all_args[4]);

                    Metric metricSender = new Metric(all_args[0], all_args[1], all_args[2], all_args[3], all_args[4]);
                    // Setup response file
                    writeResponseFile("ERROR", all_args[3]);

                    // ERROR was written before sending, so a failed or interrupted run leaves
                    // ERROR in the response file, and only a true result overwrites it with OK.
                    var resTask = metricSender.sendMetric();
                    resTask.Wait();
                    if (resTask.Result)
                    {
                        writeResponseFile("OK", all_args[3]);
                    }
                    Logger.Log("[ELRATOR INFO]: Success, close");
                }
            }
        }

        public static void writeResponseFile(string message, string path)
        {
            //Escribir resultado en un archivo respuesta
            string pathTarget = path + "\\ResProcDescargas.log";

            try
            {

                if (!File.Exists(pathTarget))
                {
                    File.Create(pathTarget).Close();
                }

                // append is false, so the file holds only the latest message.
                using (StreamWriter sw = new StreamWriter(pathTarget, false))
                {
                    sw.WriteLine(message);
                    sw.Close();
                }
                Logger.Log("[ELRATOR INFO]: Response file success");
            }
            catch (Exception e)
            {
                Logger.Log("[ELRATOR ERROR]: Error creating/writting response file");
                Logger.Log(e.ToString());
            }
        }
    }
}
