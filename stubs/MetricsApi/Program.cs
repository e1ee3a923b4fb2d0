// Stand-in for the metrics API that ApiUrl in ElraTor.ini names, for runs and tests on this machine.
// Usage: MetricsApi.exe <loopback URL prefix, e.g. http://127.0.0.1:8085/> <file that gets each body>
// Every request is taken as a POST: its body is appended as one line to the file,
// and the answer is 200 with a JSON body that counts the posts so far and the bytes of this one.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace MetricsApi
{
    class Program
    {
        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Listening on " + args[0]);

            int posts = 0;
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                File.AppendAllText(args[1], body.TrimEnd().Replace("\r", "").Replace("\n", " ") + Environment.NewLine);
                posts++;

                byte[] answer = Encoding.UTF8.GetBytes("{\"posts\":" + posts + ",\"bytes\":" + Encoding.UTF8.GetByteCount(body) + "}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
