/*
 * Uploads the contents of one metrics file through Client and deletes the file once the upload has
 * gone through. sendMetric checks that the file exists, reads all of it, sends it and then deletes
 * it. It logs a warning or error at whichever step ends the run, and it leaves the file in place
 * whenever the send fails, so the same metrics can be sent again on a later run.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ElraTor
{
    class Metric
    {
        /// <summary>
        /// Static, so every Metric shares it, and each constructor replaces it with a Client built
        /// from the given config path.
        /// </summary>
        private static Client apiClient;
        public string cloudUser { get; set; }
        public string cloudPass { get; set; }
        public string metricPath { get; set; }
        public string targetPath { get; set; }
        public string configPath { get; set; }

        public Metric(string user, string pass, string mPath, string tPath, string cPath)
        {
            this.cloudUser = user;
            this.cloudPass = pass;
            this.metricPath = mPath;
            this.targetPath = tPath;
            this.configPath = cPath;
            apiClient = new Client(configPath);
        }

        /// <summary>
        /// Returns true only when the file existed, had non-empty content, got a non-empty response
        /// body and was then deleted. A successful response with an empty body counts as a failed
        /// send, so the file is kept.
        /// </summary>
        public async Task<Boolean> sendMetric()
        {
            if (verifyFile(metricPath))
            {
                string data = readMetricFile();
                if (data != "")
                {
                    // sendData returns an empty string when the send failed; the file is then
                    // kept so that its metrics are not lost.
                    if (await apiClient.sendData(data) == "")
                    {
                        Logger.Log("[ELRATOR WARNING]: Metrics not sent, file kept");
                    }
                    else if (deleteMetricFile())
                    {
                        Logger.Log("[ELRATOR INFO]: Metrics file successfully removed");
                        return true;
                    }
                    else
                    {
                        Logger.Log("[ELRATOR INFO]: Metrics failed to remove file");
                    }
                }
                else
                {
                    Logger.Log("[ELRATOR WARNING]: Metrics data not found");
                }
            }
            else
            {
                Logger.Log("[ELRATOR WARNING]: Metrics file not found");
            }
            return false;
        }

        public Boolean verifyFile(string mPath)
        {
            try
            {
                if (File.Exists(mPath))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.Log("[ELRATOR ERROR]: Error verifying file existence");
                Logger.Log(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the whole file as one string, or an empty string on any read error, which
        /// sendMetric treats the same as an empty file.
        /// </summary>
        public string readMetricFile()
        {
            try
            {
                using (StreamReader sr = File.OpenText(metricPath))
                {
                   return sr.ReadToEnd();
                }

            }
            catch (Exception e)
            {
                Logger.Log("[ELRATOR ERROR]: Error reading metrics log");
                Logger.Log(e.ToString());
                return "";
            }
        }

        /// <summary>
        /// Returns false when the file is already gone. Only IOException is caught, so other
        /// exceptions from File.Delete reach sendMetric.
        /// </summary>
        public Boolean deleteMetricFile()
        {
            if (File.Exists(metricPath))
            {
                try
                {
                    File.Delete(metricPath);
                    return true;
                }
                catch (IOException e)
                {
                    Logger.Log("[ELRATOR ERROR]: Error deleting metrics logs");
                    Logger.Log(e.ToString());
                    return false;
                }
            }

            return false;
        }
    }
}
