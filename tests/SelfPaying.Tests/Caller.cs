using System;
using System.Globalization;
using System.Threading;
using System.Xml;
using SystemModel.DisposeModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelfPaying.Tests
{
    /// <summary>
    /// Base of the tests: runs each under zh-CN as Web.config does, and calls the service the way
    /// its callers do (rows go into the stand-in database through the service's own ToOracle).
    /// </summary>
    public abstract class Caller
    {
        protected const string Key = "YOUR_KEY";
        protected const string Invoker = "<invoker><requestid>YOUR_ID</requestid><password>YOUR_PASSWORD</password></invoker>";
        protected readonly PortForm Service = new PortForm();

        protected Caller()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
        }

        /// <summary>Runs the statements in one transaction and fails the test if one fails.</summary>
        protected static void Sql(params string[] statements)
        {
            Assert.True(ToOracle.ExecuteSqlIn(new System.Collections.Generic.List<string>(statements)) >= 0, "SQL failed: " + string.Join("; ", statements));
        }

        protected static string Scalar(string sql)
        {
            return ToOracle.ExecuteSqlToDT(sql).Rows[0][0].ToString();
        }

        /// <summary>Plain XML in, the reply parsed.</summary>
        protected static XmlDocument Plain(Func<string, string> method, string requestXml)
        {
            XmlDocument reply = new XmlDocument();
            reply.LoadXml(method(requestXml));
            return reply;
        }

        /// <summary>Encrypts the request as a caller does and decrypts the reply.</summary>
        protected static XmlDocument Enc(Func<string, string> method, string requestXml)
        {
            XmlDocument reply = new XmlDocument();
            reply.LoadXml(AESHelper.AesJieMi(method(AESHelper.AesJiaMi(requestXml, Key)), Key));
            return reply;
        }

        protected static string Text(XmlDocument reply, string path)
        {
            XmlNode node = reply.SelectSingleNode(path);
            Assert.True(node != null, path + " missing in " + reply.OuterXml);
            return node.InnerText;
        }
    }
}
