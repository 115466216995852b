using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Xml;
using DataDLL.PortHandle;
using SystemModel.DisposeModel;

namespace DataDLL.PortHandle.Example
{
    /// <summary>
    /// A caller of the service: takes a request template from GetXml, puts real values into its
    /// elements, encrypts it, POSTs it to the running service and prints the decrypted reply.
    /// Usage: Example.exe [Method [element=value ...]]; without arguments it asks GetScheduleList
    /// for the coming week's schedule.
    /// </summary>
    public static class Program
    {
        private const string Service = "http://127.0.0.1:8080/PortForm.asmx/";
        private const string Key = "YOUR_KEY";

        public static int Main(string[] args)
        {
            string method = args.Length > 0 ? args[0] : "GetScheduleList";
            var values = new Dictionary<string, string>
            {
                { "requestid", "YOUR_ID" },
                { "password", "YOUR_PASSWORD" },
                { "currentpagenum", "1" },
                { "rowsperpage", "20" },
                { "outpdate_end", DateTime.Today.AddDays(7).ToString("yyyy-MM-dd") }
            };
            for (int i = 1; i < args.Length; i++)
            {
                string[] pair = args[i].Split(new[] { '=' }, 2);
                values[pair[0]] = pair[1];
            }

            XmlDocument request = new XmlDocument();
            request.LoadXml((string)typeof(GetXml).GetMethod(method).Invoke(null, null));
            foreach (XmlElement element in request.SelectNodes("//*[not(*)]"))
            {
                element.InnerText = values.TryGetValue(element.Name, out string value) ? value : "";
            }

            using (HttpClient client = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "strXML", AESHelper.AesJiaMi(request.OuterXml, Key) } });
                HttpResponseMessage response = client.PostAsync(Service + method, form).Result;
                XmlDocument reply = new XmlDocument();
                reply.LoadXml(response.Content.ReadAsStringAsync().Result);
                Console.WriteLine(AESHelper.AesJieMi(reply.DocumentElement.InnerText, Key));
            }
            return 0;
        }
    }
}
