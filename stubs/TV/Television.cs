// Stand-in for a Panasonic TV's network remote control (a device, not rebuilt): it listens where the
// app sends its key presses, applies each key to the TV's state and answers as SOAP.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace TV
{
    public class Television {
        private readonly HttpListener listener = new HttpListener();
        private volatile bool stopped;
        private bool on = true, muted;
        private int volume = 20, channel = 1;

        public static void Main() {
            new Television().Start();
            Console.WriteLine("TV listening on http://127.0.0.1:55000/nrc/control_0");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start() {
            listener.Prefixes.Add("http://127.0.0.1:55000/");
            listener.Start();
            new Thread(() => {
                try { while (true) Answer(listener.GetContext()); }
                catch (Exception) when (stopped) {}
            }) { IsBackground = true }.Start();
        }

        public void Stop() {
            stopped = true;
            listener.Close();
        }

        void Answer(HttpListenerContext context) {
            HttpListenerRequest request = context.Request;
            Match key = Regex.Match(new StreamReader(request.InputStream).ReadToEnd(), "<X_KeyEvent>NRC_(\\w+)-ONOFF</X_KeyEvent>");
            bool sent = request.HttpMethod == "POST" && request.Url.AbsolutePath == "/nrc/control_0"
                && (request.Headers["SOAPAction"] ?? "").Contains("X_SendKey") && key.Success && Press(key.Groups[1].Value);
            Console.WriteLine(sent ? key.Groups[1].Value + ": " + (on ? "on" : "standby") + (muted ? ", muted" : "") + ", volume " + volume + ", channel " + channel
                : "Refused: " + request.HttpMethod + " " + request.Url.AbsolutePath + (key.Success ? " " + key.Groups[1].Value : ""));
            byte[] answer = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
                + (sent ? "<u:X_SendKeyResponse xmlns:u=\"urn:panasonic-com:service:p00NetworkControl:1\"/>" : "<s:Fault><faultcode>s:Client</faultcode><faultstring>UPnPError</faultstring></s:Fault>")
                + "</s:Body></s:Envelope>");
            context.Response.StatusCode = sent ? 200 : 500;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        bool Press(string key) {
            switch (key) {
                case "POWER": on = !on; break;
                case "MUTE": muted = !muted; break;
                case "VOLUP": volume = Math.Min(100, volume + 1); break;
                case "VOLDOWN": volume = Math.Max(0, volume - 1); break;
                case "CH_UP": channel++; break;
                case "CH_DOWN": channel = Math.Max(1, channel - 1); break;
                default: return false;
            }
            return true;
        }
    }
}
