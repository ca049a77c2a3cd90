/*
 * Stand-in for the address-book server that the setting ProtocolAndHostName names, for runs off
 * the phone: an HttpListener on 127.0.0.1 at the port given as the first argument. For
 * /gets.tcf?action=addressbooks&phone=P&pass=W it looks P up among the 电话 fields of the packaged
 * address book and answers, in the XML that TAddBookParser reads, the header elements gets (the
 * action answered) and 文件 (that user's address-book file); a phone it can't find gets no 文件.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace AddressBookServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            XDocument book = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "TestData", "address.xml"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Address-book server on http://127.0.0.1:" + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string action = context.Request.QueryString["action"];
                string phone = context.Request.QueryString["phone"];
                if (context.Request.Url.AbsolutePath != "/gets.tcf")
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    continue;
                }
                XElement reply = new XElement("通讯录", new XElement("gets", action));
                if (action == "addressbooks" && book.Descendants("电话").Any(e => e.Value == phone))
                {
                    reply.Add(new XElement("文件", "addressbooks/" + phone + ".xml"));
                }
                byte[] body = Encoding.UTF8.GetBytes(reply.ToString());
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                Console.WriteLine(context.Request.Url.PathAndQuery + " -> " + reply.ToString(SaveOptions.DisableFormatting));
            }
        }
    }
}
